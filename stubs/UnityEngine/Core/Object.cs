// Stand-in for Unity (UnityEngine.Object), written for this project from the scripts' calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int sNextId;
        readonly int mId = ++sNextId;
        string mName;
        internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        /// <summary>
        /// A copy that Instantiate makes of an object outside any hierarchy is member-wise, so it
        /// returns the same ID and hash code as its original, unlike Unity, where every object has
        /// its own instance ID.
        /// </summary>
        public int GetInstanceID() { return mId; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        // A destroyed object equals null, as in Unity.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.mDestroyed;
            bool bNull = ReferenceEquals(b, null) || b.mDestroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return o != null; }

        public override bool Equals(object other)
        {
            if (other == null)
                return mDestroyed;
            var o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode() { return mId; }

        public static void Destroy(Object obj) { PlayerLoop.Destroy(obj, 0f); }

        public static void Destroy(Object obj, float delay) { PlayerLoop.Destroy(obj, delay); }

        public static void DestroyImmediate(Object obj) { PlayerLoop.DestroyNow(obj); }

        public static T Instantiate<T>(T original) where T : Object { return (T)PlayerLoop.Clone(original, null, false); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            return (T)PlayerLoop.Clone(original, parent, worldPositionStays);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var clone = (T)PlayerLoop.Clone(original, parent, false);
            Transform t = clone is GameObject ? ((GameObject)(object)clone).transform : (clone as Component)?.transform;
            if (t != null)
            {
                t.position = position;
                t.rotation = rotation;
            }
            return clone;
        }

        public static Object Instantiate(Object original) { return PlayerLoop.Clone(original, null, false); }

        public static Object Instantiate(Object original, Transform parent) { return PlayerLoop.Clone(original, parent, false); }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type)
        {
            var all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var root in PlayerLoop.Roots())
                found.AddRange(root.GetComponentsInChildren(type, false));
            return found.ToArray();
        }
    }
}
