// Stand-in for Unity (GameObject), written for this project from the scripts' calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true;
        // A prefab loaded by Resources: it holds components but never comes alive; Instantiate clones it.
        internal bool mIsAsset;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            PlayerLoop.AddRoot(this);
            foreach (var type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool isAsset)
        {
            this.name = name;
            mIsAsset = isAsset;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
        }

        public Transform transform { get { return mTransform; } }

        /// <summary>
        /// Any string is taken as a tag here, while Unity throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool CompareTag(string t) { return tag == t; }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return mActiveSelf; } }

        public bool activeInHierarchy
        {
            get { return mActiveSelf && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            bool before = activeInHierarchy;
            mActiveSelf = value;
            if (before != activeInHierarchy && !mIsAsset)
                PlayerLoop.ActiveChanged(this, !before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            Component c;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                // A RectTransform takes the place of the plain Transform.
                if (mTransform.GetType() == type)
                    return mTransform;
                c = (Component)Activator.CreateInstance(type, true);
                ((Transform)c).ReplaceOf(mTransform);
                mComponents[mComponents.IndexOf(mTransform)] = c;
                mTransform = (Transform)c;
                c.mGameObject = this;
                return c;
            }
            c = PlayerLoop.Create(type, this);
            mComponents.Add(c);
            var b = c as Behaviour;
            if (b != null && !mIsAsset && activeInHierarchy)
                PlayerLoop.Activate(b);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) { return mComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.mDestroyed); }

        public Component GetComponent(string type) { return mComponents.FirstOrDefault(c => c.GetType().Name == type && !c.mDestroyed); }

        public T[] GetComponents<T>() { return mComponents.Where(c => c is T && !c.mDestroyed).Cast<T>().ToArray(); }

        public Component[] GetComponents(Type type) { return mComponents.Where(c => type.IsInstanceOfType(c) && !c.mDestroyed).ToArray(); }

        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            Collect(type, includeInactive, found);
            return found.ToArray();
        }

        void Collect(Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            found.AddRange(GetComponents(type));
            foreach (var child in mTransform.mChildren.ToArray())
                child.gameObject.Collect(type, includeInactive, found);
        }

        /// <summary>
        /// Walks up through inactive parents as well and takes components from them, unlike Unity,
        /// which returns only components on active objects unless told to include inactive ones.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = mTransform; t != null; t = t.parent)
            {
                var c = t.gameObject.GetComponent(typeof(T));
                if (c != null)
                    return (T)(object)c;
            }
            return default(T);
        }

        // Finds an active object by name, or by a path from its root ("/Root/Child" or "Root/Child").
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var root in PlayerLoop.Roots())
            {
                if (!root.activeInHierarchy)
                    continue;
                if (parts.Length > 1 || name.StartsWith("/"))
                {
                    if (root.name != parts[0])
                        continue;
                    var t = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                        return t.gameObject;
                }
                else
                {
                    var hit = root.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name);
                    if (hit != null)
                        return hit.gameObject;
                }
            }
            return null;
        }
    }
}
