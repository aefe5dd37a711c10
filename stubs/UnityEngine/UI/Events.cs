// Stand-in for Unity (UnityEngine.Events), written for this project from the scripts' calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Not [Serializable]: each component builds its own events, so a clone never shares listeners.
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> mListeners = new List<Delegate>();

        public void RemoveAllListeners() { mListeners.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { mListeners.Add(call); }

        public void RemoveListener(UnityAction call) { mListeners.Remove(call); }

        // Calls a snapshot of the listeners, so a listener may add or remove others.
        public void Invoke()
        {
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
            foreach (UnityAction<T0> call in mListeners.ToArray())
                call(arg0);
        }
    }
}
