// Part of this project's stand-in for Unity, written from the scripts' calls: Animator, Animation, AnimationClip.
// Nothing moves: they keep their state, and a state "plays" for its clip's length (a placeholder's is 1 s);
// `show` prints the legacy Animation's clip while it plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length = 1f;

        internal AnimationClip() { }
    }

    public struct AnimatorStateInfo
    {
        internal string mName;

        public float normalizedTime { get; internal set; }
        public float length { get { return 1f; } }
        public int shortNameHash { get { return Animator.StringToHash(mName); } }

        public bool IsName(string name) { return name == mName; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get { return 1f; } }
    }

    // No controller runs: parameters are kept as set (a trigger stays set until ResetTrigger), and the current
    // state is m_DefaultState (which a prefab may set) from each enable, or the last one given to Play.
    public class Animator : Behaviour
    {
        public float speed = 1f;
        [SerializeField] string m_DefaultState = "";
        readonly Dictionary<string, object> mParams = new Dictionary<string, object>();
        string mState = "";
        float mStart;

        public static int StringToHash(string name) { return (name ?? "").GetHashCode(); }

        public void SetTrigger(string name) { mParams[name] = true; }
        public void ResetTrigger(string name) { mParams.Remove(name); }
        public void SetBool(string name, bool value) { mParams[name] = value; }
        public bool GetBool(string name) { return Get(name, false); }
        public void SetInteger(string name, int value) { mParams[name] = value; }
        public int GetInteger(string name) { return Get(name, 0); }
        public void SetFloat(string name, float value) { mParams[name] = value; }
        public float GetFloat(string name) { return Get(name, 0f); }

        T Get<T>(string name, T none)
        {
            object v;
            return mParams.TryGetValue(name, out v) && v is T ? (T)v : none;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f)
        {
            mState = stateName;
            mStart = Time.time - normalizedTime / (speed == 0 ? 1 : speed);
        }

        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
        {
            return new AnimatorStateInfo { mName = mState, normalizedTime = (Time.time - mStart) * speed };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layer)
        {
            return new[] { new AnimatorClipInfo { clip = new AnimationClip { name = mState } } };
        }

        void OnEnable() { Play(m_DefaultState); }

        void OnDisable() { mParams.Clear(); }
    }

    public sealed class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public float speed = 1f;
        public float length { get { return clip == null ? 0f : clip.length; } }
    }

    // Legacy animation: `clip` plays on enable when playAutomatically; a state plays for length / speed.
    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        readonly Dictionary<string, AnimationState> mStates = new Dictionary<string, AnimationState>();
        AnimationState mPlaying;
        float mStart;

        // A state by clip name; one the prefab did not list is made with a placeholder clip, so the game's
        // names work without the art.
        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                if (!mStates.TryGetValue(name, out s))
                {
                    var c = clip != null && clip.name == name ? clip : new AnimationClip { name = name };
                    mStates[name] = s = new AnimationState { name = name, clip = c };
                }
                return s;
            }
        }

        public bool isPlaying
        {
            get { return mPlaying != null && (Time.time - mStart) * mPlaying.speed < mPlaying.length; }
        }

        public bool IsPlaying(string name) { return isPlaying && mPlaying.name == name; }

        public bool Play() { return clip != null && Play(clip.name); }

        public bool Play(string name)
        {
            mPlaying = this[name];
            mStart = Time.time;
            return true;
        }

        public void Stop() { mPlaying = null; }

        public void Rewind() { mStart = Time.time; }

        public void Rewind(string name)
        {
            if (mPlaying != null && mPlaying.name == name)
                mStart = Time.time;
        }

        public void AddClip(AnimationClip c, string name) { mStates[name] = new AnimationState { name = name, clip = c }; }

        public AnimationClip GetClip(string name)
        {
            AnimationState s;
            return mStates.TryGetValue(name, out s) ? s.clip : null;
        }

        void OnEnable()
        {
            if (playAutomatically)
                Play();
        }

        void OnDisable() { Stop(); }

        internal override string ConsoleState() { return isPlaying ? "Animation \"" + mPlaying.name + "\"" : null; }
    }
}
