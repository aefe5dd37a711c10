// The game's own AudioManager, written from its callers: background music, one-shot and looping sounds, switched by the sound setting.
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    const string BATTLE_MUSIC_PATH = "Audio/BgMusic/bgm_battle";
    const string BOSS_MUSIC_PATH = "Audio/BgMusic/bgm_boss";

    /// <summary>
    /// Set in Awake, so GetInstance returns null until an AudioManager has woken, and the last one
    /// to wake replaces any earlier one.
    /// </summary>
    private static AudioManager sInstance;

    //预加载特效时不出声音
    public bool isPreLoad = false;

    /// <summary>
    /// The only source that follows the music setting; RefreshMute gives every other AudioSource on
    /// this object the sound setting instead.
    /// </summary>
    private AudioSource mBackMusic;

    /// <summary>
    /// One looping source per caller-chosen id, so that a loop can be stopped later by the same id.
    /// </summary>
    private Dictionary<string, AudioSource> mLoopAudios = new Dictionary<string, AudioSource>();

    private bool mIsMusicOn = true;

    private bool mIsSoundOn = true;

    public static AudioManager GetInstance()
    {
        return sInstance;
    }

    void Awake()
    {
        sInstance = this;
        mBackMusic = gameObject.AddComponent<AudioSource>();
        mBackMusic.playOnAwake = false;
        mBackMusic.loop = true;
        // The listener added here is removed in OnDestroy, so the sound settings follow the
        // session only while this object lives.
        EventNotificationCenter.GetInstance().AddListener(UIEventName.sSessionChange, OnSessionChange);
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener(UIEventName.sSessionChange, OnSessionChange);
    }

    //声音设置改变(SessionManager.SetMusic / LoadSession)
    void OnSessionChange()
    {
        mIsMusicOn = SessionManager.GetInstance().IsMusicOn();
        mIsSoundOn = SessionManager.GetInstance().IsSoundOn();
        RefreshMute();
    }

    public void PlayBackMusic(string path)
    {
        AudioClip clip = Resources.Load<AudioClip>(path);
        // Asking again for the clip that is already playing changes nothing, so repeated
        // PlayBattlemMusic calls do not restart the track; a different clip, or a stopped source,
        // starts from the beginning.
        if (mBackMusic.clip == clip && mBackMusic.isPlaying)
        {
            return;
        }
        mBackMusic.clip = clip;
        mBackMusic.Play();
    }

    public void PlayBattlemMusic()
    {
        PlayBackMusic(BATTLE_MUSIC_PATH);
    }

    public void PlayBossBGM()
    {
        PlayBackMusic(BOSS_MUSIC_PATH);
    }

    //播放一次，播完销毁
    public AudioSource PlaySound(AudioClip clip, float volume = 1f)
    {
        if (isPreLoad || clip == null)
        {
            return null;
        }
        AudioSource source = CreateSource(clip, volume, false);
        // The component is removed once one play-through has had time to finish, so a caller
        // holding the returned source may find it gone later.
        Destroy(source, clip.length);
        return source;
    }

    public void PlaySoundEffect(string path)
    {
        PlaySound(Resources.Load<AudioClip>(path));
    }

    public void PlayLoopSound(string audioId, AudioClip clip)
    {
        if (isPreLoad || clip == null)
        {
            return;
        }
        // Stopping the old loop under this id first keeps at most one loop per id; without it, the
        // replaced source would go on playing with no key left to stop it.
        DestroyLoopAudio(audioId);
        mLoopAudios[audioId] = CreateSource(clip, 1f, true);
    }

    public void DestroyLoopAudio(string audioId)
    {
        AudioSource source;
        if (audioId != null && mLoopAudios.TryGetValue(audioId, out source))
        {
            mLoopAudios.Remove(audioId);
            // A source already destroyed by Unity compares equal to null and is only dropped from
            // the dictionary.
            if (source != null)
            {
                source.Stop();
                Destroy(source);
            }
        }
    }

    //比赛场景有自己的 AudioListener，比赛中关掉这里的
    public void EnableListener(bool enable)
    {
        Behaviour listener = GetComponent("AudioListener") as Behaviour;
        if (listener != null)
        {
            listener.enabled = enable;
        }
    }

    private AudioSource CreateSource(AudioClip clip, float volume, bool loop)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.playOnAwake = false;
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        // New sources take the current sound setting here because RefreshMute reaches only the
        // sources that exist when the setting changes.
        source.mute = !mIsSoundOn;
        source.Play();
        return source;
    }

    private void RefreshMute()
    {
        mBackMusic.mute = !mIsMusicOn;
        // This covers loops and unfinished one-shots alike, since both are AudioSources added to
        // this same object.
        foreach (AudioSource source in GetComponents<AudioSource>())
        {
            if (source != mBackMusic)
            {
                source.mute = !mIsSoundOn;
            }
        }
    }
}
