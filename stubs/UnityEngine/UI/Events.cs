// Stand-in for Unity (UnityEngine.Events), written for this project from the scripts' calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    // Not [Serializable]: each component builds its own events, so a clone never shares listeners. The calls
    // wired in the editor (a prefab's "Button.onClick": "[child/path:]Component.Method[(object/path)]") are
    // serialized: Instantiate copies them with their targets (and the object given as their argument) moved into
    // the clone, and they run before the listeners.
    public abstract class UnityEventBase
    {
        internal sealed class PersistentCall { internal Component target; internal string method; internal Object argument; }

        internal readonly List<Delegate> mListeners = new List<Delegate>();
        internal readonly List<PersistentCall> mPersistent = new List<PersistentCall>();

        internal UnityEventBase Clone(Func<Object, Object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var call in mPersistent)
                copy.mPersistent.Add(new PersistentCall { target = (Component)remap(call.target), method = call.method,
                    argument = ReferenceEquals(call.argument, null) ? null : remap(call.argument) });
            return copy;
        }

        internal void InvokePersistent(object arg)
        {
            foreach (var call in mPersistent.ToArray())
                PlayerLoop.Call(call.target, call.method, ReferenceEquals(call.argument, null) ? arg : call.argument);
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
