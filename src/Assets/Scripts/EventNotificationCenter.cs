// The game's own EventNotificationCenter, written from its callers: listeners kept by event name, called by Broadcast with its arguments.
using System;
using System.Collections.Generic;

public class EventNotificationCenter
{
    private static EventNotificationCenter sInstance = null;

    /// <summary>
    /// One list per event name for all arities; a list stays in the dictionary once created, even
    /// when emptied.
    /// </summary>
    private Dictionary<string, List<Delegate>> mListeners = new Dictionary<string, List<Delegate>>();

    public static EventNotificationCenter GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new EventNotificationCenter();
        }
        return sInstance;
    }

    public void AddListener(string eventName, Action listener)
    {
        Add(eventName, listener);
    }

    /// <summary>
    /// All three AddListener overloads feed the same list, so one event name can hold listeners of
    /// different arities; each Broadcast calls only those whose delegate type fits.
    /// </summary>
    public void AddListener<T>(string eventName, Action<T> listener)
    {
        Add(eventName, listener);
    }

    public void AddListener<T1, T2>(string eventName, Action<T1, T2> listener)
    {
        Add(eventName, listener);
    }

    public void RemoveListener(string eventName, Action listener)
    {
        Remove(eventName, listener);
    }

    public void RemoveListener<T>(string eventName, Action<T> listener)
    {
        Remove(eventName, listener);
    }

    public void RemoveListener<T1, T2>(string eventName, Action<T1, T2> listener)
    {
        Remove(eventName, listener);
    }

    public void Broadcast(string eventName)
    {
        foreach (Delegate listener in GetListeners(eventName))
        {
            // A listener that is not a plain Action, such as an Action<T> under the same name,
            // fails the cast and is skipped silently.
            Action action = listener as Action;
            if (action != null)
            {
                action();
            }
        }
    }

    //监听者的参数类型可以是 T 的基类(如 Action<JSONNode> 收 JSONClass)
    public void Broadcast<T>(string eventName, T arg)
    {
        foreach (Delegate listener in GetListeners(eventName))
        {
            Action<T> action = listener as Action<T>;
            if (action != null)
            {
                action(arg);
            }
        }
    }

    public void Broadcast<T1, T2>(string eventName, T1 arg1, T2 arg2)
    {
        foreach (Delegate listener in GetListeners(eventName))
        {
            Action<T1, T2> action = listener as Action<T1, T2>;
            if (action != null)
            {
                action(arg1, arg2);
            }
        }
    }

    private void Add(string eventName, Delegate listener)
    {
        List<Delegate> list;
        if (!mListeners.TryGetValue(eventName, out list))
        {
            list = new List<Delegate>();
            mListeners[eventName] = list;
        }
        // Delegate equality compares method and target, so the same method on the same object is
        // added once, and one RemoveListener undoes any number of identical adds.
        if (!list.Contains(listener))
        {
            list.Add(listener);
        }
    }

    private void Remove(string eventName, Delegate listener)
    {
        List<Delegate> list;
        if (mListeners.TryGetValue(eventName, out list))
        {
            // Removing a listener that was never added does nothing.
            list.Remove(listener);
        }
    }

    //广播时用监听列表的拷贝；对象已销毁的监听者移除
    private List<Delegate> GetListeners(string eventName)
    {
        List<Delegate> list;
        if (!mListeners.TryGetValue(eventName, out list))
        {
            // An unknown name yields a fresh empty list without adding a dictionary entry.
            return new List<Delegate>();
        }
        list.RemoveAll(listener => listener.Target is UnityEngine.Object && (UnityEngine.Object)listener.Target == null);
        // The copy lets a listener add or remove listeners of the same event while it is being
        // called without breaking the foreach; such changes take effect from the next broadcast.
        return new List<Delegate>(list);
    }
}
