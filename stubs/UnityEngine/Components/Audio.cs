// Part of this project's stand-in for Unity, written from the scripts' calls: AudioSource, AudioClip.
// Nothing is heard: a source "plays" its clip for the clip's length (a placeholder's is 1 s), or until Stop if it loops.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length = 1f;

        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        bool mPlaying, mPaused;
        float mStart, mPausedAt;

        public bool isPlaying
        {
            get
            {
                if (!mPlaying || mPaused || clip == null)
                    return false;
                return loop || time < clip.length;
            }
        }

        // Seconds into the clip; it wraps while looping.
        public float time
        {
            get
            {
                float t = (Time.time - mStart) * Mathf.Abs(pitch);
                return loop && clip != null && clip.length > 0 ? t % clip.length : t;
            }
            set { mStart = Time.time - value / (pitch == 0 ? 1 : Mathf.Abs(pitch)); }
        }

        public void Play() { Play(0f); }

        public void PlayDelayed(float delay) { Play(delay); }

        void Play(float delay)
        {
            mPlaying = true;
            mPaused = false;
            time = -delay;
        }

        public void PlayOneShot(AudioClip shot, float volumeScale = 1f) { }

        public void Stop() { mPlaying = mPaused = false; }

        public void Pause()
        {
            if (mPlaying && !mPaused)
            {
                mPausedAt = time;
                mPaused = true;
            }
        }

        public void UnPause()
        {
            if (mPaused)
            {
                mPaused = false;
                time = mPausedAt;
            }
        }

        void OnEnable()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        void OnDisable() { Stop(); }
    }
}
