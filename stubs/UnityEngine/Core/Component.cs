// Stand-in for Unity (Component, Behaviour, MonoBehaviour), written for this project from the scripts' calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;

        public GameObject gameObject { get { return mGameObject; } }

        public Transform transform { get { return mGameObject.transform; } }

        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }

        public bool CompareTag(string t) { return mGameObject.CompareTag(t); }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }

        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }

        public Component GetComponent(string type) { return mGameObject.GetComponent(type); }

        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

        // What the console's `show` prints for this component, or null; UI components say more.
        internal virtual string ConsoleState() { return null; }

        // A tap from the console's `click`; true when this component took it.
        internal virtual bool ConsoleClick() { return false; }

        // Text from the console's `type`; true when this component took it.
        internal virtual bool ConsoleType(string text) { return false; }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;
        internal bool mAwoken, mStarted, mOnEnabled;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                if (mGameObject != null && mGameObject.activeInHierarchy && !mGameObject.mIsAsset)
                {
                    if (value)
                        PlayerLoop.Activate(this);
                    else
                        PlayerLoop.Deactivate(this, false);
                }
            }
        }

        public bool isActiveAndEnabled { get { return mEnabled && mGameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return PlayerLoop.StartCoroutine(this, routine); }

        public Coroutine StartCoroutine(string methodName, object value = null)
        {
            var m = PlayerLoop.FindMethod(GetType(), methodName);
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return PlayerLoop.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) { PlayerLoop.StopCoroutines(this, c => c == routine); }

        public void StopCoroutine(IEnumerator routine) { PlayerLoop.StopCoroutines(this, c => c.mRoot == routine); }

        public void StopCoroutine(string methodName) { PlayerLoop.StopCoroutines(this, c => c.mMethod == methodName); }

        public void StopAllCoroutines() { PlayerLoop.StopCoroutines(this, c => true); }
    }
}
