// Stand-in for Unity (UnityEngine.Events), written for this project from the scripts' calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Not [Serializable]: each component builds its own events, so a clone never shares listeners. The calls
    // wired in the editor (a prefab's "Button.onClick": "[child/path:]Component.Method") are serialized:
    // Instantiate copies them with their targets moved into the clone, and they run before the listeners.
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> mListeners = new List<Delegate>();
        internal readonly List<KeyValuePair<Component, string>> mPersistent = new List<KeyValuePair<Component, string>>();

        internal UnityEventBase Clone(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var call in mPersistent)
                copy.mPersistent.Add(new KeyValuePair<Component, string>((Component)remap(call.Key), call.Value));
            return copy;
        }

        internal void InvokePersistent(object arg)
        {
            foreach (var call in mPersistent.ToArray())
                PlayerLoop.Call(call.Key, call.Value, arg);
        }

        public void RemoveAllListeners() { mListeners.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { mListeners.Add(call); }

        public void RemoveListener(UnityAction call) { mListeners.Remove(call); }

        // Calls a snapshot of the listeners, so a listener may add or remove others.
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction call in mListeners.ToArray())
                call();
        }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { mListeners.Add(call); }

        public void RemoveListener(UnityAction<T0> call) { mListeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> call in mListeners.ToArray())
                call(arg0);
        }
    }
}
