// Stand-in for Unity's player loop, written for this project: it brings components alive, runs their
// messages, coroutines and destroys, and advances Time, one frame per Step().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly List<GameObject> sRoots = new List<GameObject>();
        static readonly List<Behaviour> sBehaviours = new List<Behaviour>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> sDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> sMethods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static readonly Stopwatch sClock = Stopwatch.StartNew();
        static double sLastFrame;
        internal static bool sQuit;
        static readonly WaitForEndOfFrame sEndOfFrame = new WaitForEndOfFrame();
        static readonly object sNextFrame = new object();

        internal static double realTime { get { return sClock.Elapsed.TotalSeconds; } }

        internal static IEnumerable<GameObject> Roots() { return sRoots.Where(r => !r.mDestroyed).ToArray(); }

        internal static void AddRoot(GameObject go)
        {
            if (!sRoots.Contains(go))
                sRoots.Add(go);
        }

        internal static void RemoveRoot(GameObject go) { sRoots.Remove(go); }

        internal static Component Create(Type type, GameObject go)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = go;
            return c;
        }

        // Awake the first time the object is alive, then OnEnable while it is enabled.
        internal static void Activate(Behaviour b)
        {
            if (b.mDestroyed || !b.gameObject.activeInHierarchy)
                return;
            if (!b.mAwoken)
            {
                b.mAwoken = true;
                sBehaviours.Add(b);
                Call(b, "Awake", null);
            }
            if (b.mEnabled && !b.mOnEnabled && !b.mDestroyed && b.gameObject.activeInHierarchy)
            {
                b.mOnEnabled = true;
                Call(b, "OnEnable", null);
            }
        }

        internal static void Deactivate(Behaviour b, bool objectInactive)
        {
            if (b.mOnEnabled)
            {
                b.mOnEnabled = false;
                Call(b, "OnDisable", null);
            }
            if (objectInactive && b is MonoBehaviour)
                StopCoroutines((MonoBehaviour)b, c => true);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.activeInHierarchy != nowActive)
                return;
            foreach (var b in go.mComponents.OfType<Behaviour>().ToArray())
            {
                if (nowActive)
                    Activate(b);
                else
                    Deactivate(b, true);
            }
            foreach (var child in go.transform.mChildren.ToArray())
                ActiveChanged(child.gameObject, nowActive);
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (!sMethods.TryGetValue(key, out m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(Members).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
                sMethods[key] = m;
            }
            return m;
        }

        // Calls a message by name, as Unity does; an exception is logged and the loop goes on.
        internal static bool Call(Component target, string name, object value)
        {
            var m = FindMethod(target.GetType(), name);
            if (m == null)
                return false;
            try
            {
                var result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { value });
                if (result is IEnumerator && target is MonoBehaviour)
                    StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            var c = new Coroutine { mOwner = owner, mRoot = routine };
            var method = routine.GetType().Name;
            c.mMethod = method.StartsWith("<") ? method.Substring(1, method.IndexOf('>') - 1) : method;
            c.mStack.Push(routine);
            sCoroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in sCoroutines.Where(c => c.mOwner == (object)owner && which(c)).ToArray())
            {
                c.mDone = true;
                sCoroutines.Remove(c);
            }
        }

        // Runs a coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine c)
        {
            while (!c.mDone)
            {
                var top = c.mStack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    c.mStack.Clear();
                }
                if (!more)
                {
                    if (c.mStack.Count > 0)
                        c.mStack.Pop();
                    if (c.mStack.Count == 0)
                    {
                        c.mDone = true;
                        sCoroutines.Remove(c);
                    }
                    continue;
                }
                var y = top.Current;
                c.mWait = y;
                if (y is WaitForSeconds)
                    c.mWaitUntil = Time.time + ((WaitForSeconds)y).mSeconds;
                else if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    c.mStack.Push((IEnumerator)y);
                    continue;
                }
                else if (y == null || y is ValueType || y is string)
                    c.mWait = sNextFrame;
                c.mWaitUntil = y is WaitForSeconds ? c.mWaitUntil : Time.frameCount;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            var w = c.mWait;
            if (w is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (w == sNextFrame)
                return c.mWaitUntil < Time.frameCount;
            if (w is WaitForSeconds)
                return Time.time >= c.mWaitUntil;
            if (w is Coroutine)
                return ((Coroutine)w).mDone;
            if (w is CustomYieldInstruction)
                return !((CustomYieldInstruction)w).keepWaiting;
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in sCoroutines.ToArray())
            {
                if (c.mDone)
                    continue;
                if (c.mOwner.mDestroyed)
                {
                    c.mDone = true;
                    sCoroutines.Remove(c);
                }
                else if (Ready(c, endOfFrame))
                    Advance(c);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null))
                sDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.mDestroyed)
                return;
            var go = obj as GameObject;
            var comp = obj as Component;
            // Destroying a Transform destroys its whole GameObject in this stub, unlike Unity,
            // which refuses to destroy a Transform component and logs an error.
            if (comp is Transform)
                go = comp.gameObject;
            if (go != null)
            {
                foreach (var child in go.transform.mChildren.ToArray())
                    DestroyNow(child.gameObject);
                foreach (var c in go.mComponents.ToArray())
                    if (!(c is Transform))
                        DestroyNow(c);
                go.transform.mDestroyed = true;
                go.mDestroyed = true;
                var parent = go.transform.mParent;
                if (parent != null)
                    parent.mChildren.Remove(go.transform);
                sRoots.Remove(go);
                return;
            }
            if (comp != null)
            {
                var b = comp as Behaviour;
                if (b != null)
                {
                    Deactivate(b, true);
                    if (b.mAwoken)
                        Call(b, "OnDestroy", null);
                    sBehaviours.Remove(b);
                }
                comp.mGameObject.mComponents.Remove(comp);
            }
            obj.mDestroyed = true;
        }

        static void RunDestroys()
        {
            foreach (var d in sDestroys.ToArray())
            {
                if (Time.time < d.Value)
                    continue;
                sDestroys.Remove(d);
                DestroyNow(d.Key);
            }
        }

        // Instantiate: clones the hierarchy and its components' serialized fields; references into the
        // original point into the clone. The clone comes alive if it is active.
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                // The copy is shallow and keeps the original's name, unlike Unity, which copies
                // serialized fields deeply and adds (Clone) to the name of an instantiated object.
                var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                copy.mDestroyed = false;
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var clone = CloneTree(go, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            clone.name = go.name + "(Clone)";
            if (parent != null)
                clone.transform.SetParent(parent, worldPositionStays);
            else
                AddRoot(clone);
            if (clone.activeInHierarchy)
                ActiveChanged(clone, true);
            return map[original];
        }

        static GameObject CloneTree(GameObject go, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(go.name, false) { tag = go.tag };
            copy.mActiveSelf = go.mActiveSelf;
            map[go] = copy;
            if (go.transform.GetType() != typeof(Transform))
                copy.AddComponent(go.transform.GetType());
            var t = copy.transform;
            t.localPosition = go.transform.localPosition;
            t.localRotation = go.transform.localRotation;
            t.localScale = go.transform.localScale;
            map[go.transform] = t;
            foreach (var c in go.mComponents)
            {
                if (c is Transform)
                    continue;
                var cc = Create(c.GetType(), copy);
                copy.mComponents.Add(cc);
                map[c] = cc;
            }
            foreach (var child in go.transform.mChildren)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.mParent = t;
                t.mChildren.Add(cc.transform);
            }
            return copy;
        }

        static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour)
                ((Behaviour)to).mEnabled = ((Behaviour)from).mEnabled;
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Members))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        continue;
                    object value;
                    if (CopyValue(f.GetValue(from), map, out value))
                        f.SetValue(to, value);
                }
            }
        }

        static bool CopyValue(object v, Dictionary<Object, Object> map, out object copy)
        {
            copy = v;
            // Structs are copied as they stand, so object references held inside them still point
            // into the original hierarchy, unlike Unity, which remaps such references inside
            // serialized structs to the clone.
            if (v == null || v is string || v.GetType().IsValueType)
                return true;
            if (v is Events.UnityEventBase)
            {
                copy = ((Events.UnityEventBase)v).Clone(x => { Object mapped; return map.TryGetValue(x, out mapped) ? mapped : x; });
                return true;
            }
            var o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped))
                    copy = mapped;
                return true;
            }
            var type = v.GetType();
            if (type.IsArray)
            {
                var a = (Array)((Array)v).Clone();
                for (int i = 0; i < a.Length; i++)
                {
                    object e;
                    CopyValue(a.GetValue(i), map, out e);
                    a.SetValue(e, i);
                }
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                {
                    object e;
                    CopyValue(item, map, out e);
                    list.Add(e);
                }
                copy = list;
                return true;
            }
            if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly)
            {
                // Only a shallow copy: lists, arrays and object references inside the class stay
                // shared with, or pointing into, the original, unlike Unity, which copies
                // serializable classes deeply and remaps their references to the clone.
                copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                return true;
            }
            return false;
        }

        // One frame: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys.
        public static void Step()
        {
            // FixedUpdate is never sent by this stub, unlike Unity, which runs it zero or more
            // times per frame on the fixed timestep before Update.
            foreach (var b in sBehaviours.ToArray())
            {
                if (!b.mStarted && b.mOnEnabled && !b.mDestroyed)
                {
                    b.mStarted = true;
                    Call(b, "Start", null);
                }
            }
            foreach (var b in sBehaviours.ToArray())
                if (b.mStarted && b.mOnEnabled && !b.mDestroyed)
                    Call(b, "Update", null);
            RunCoroutines(false);
            foreach (var b in sBehaviours.ToArray())
                if (b.mStarted && b.mOnEnabled && !b.mDestroyed)
                    Call(b, "LateUpdate", null);
            RunCoroutines(true);
            RunDestroys();
            Input.EndFrame();
            AdvanceTime();
        }

        static void AdvanceTime()
        {
            float dt;
            if (Time.captureFramerate > 0)
                dt = 1f / Time.captureFramerate;
            else
            {
                double wait = sLastFrame + 1.0 / 60 - realTime;
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                dt = (float)Math.Min(realTime - sLastFrame, 1.0 / 3);
            }
            sLastFrame = realTime;
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.frameCount++;
        }

        // Runs frames for so many seconds of game time.
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end && !sQuit)
                Step();
        }

        // Application.Quit: OnApplicationQuit to every live behaviour, as Unity does before it quits; the loop ends.
        internal static void Quit()
        {
            if (sQuit)
                return;
            sQuit = true;
            // Only OnApplicationQuit is sent here; objects stay alive and get no OnDisable or
            // OnDestroy, unlike Unity, which tears down the scene after OnApplicationQuit and
            // sends both.
            foreach (var b in sBehaviours.Where(b => !b.mDestroyed).ToArray())
                Call(b, "OnApplicationQuit", null);
        }

        // Ends every object and coroutine, so that a new game can start in the same process.
        public static void Reset()
        {
            foreach (var root in sRoots.ToArray())
                DestroyNow(root);
            sRoots.Clear();
            sBehaviours.Clear();
            sCoroutines.Clear();
            sDestroys.Clear();
            sQuit = false;
        }
    }
}
