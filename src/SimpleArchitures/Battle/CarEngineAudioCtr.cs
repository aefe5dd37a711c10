/*
 * Plays a looped engine sound chosen by car type and speed stage. A rise to a higher stage plays
 * its transition clip first, then loops the stage clip. A fall plays the stage clip at once, and a
 * request for the current stage is ignored. One loop id is tracked, and each new clip replaces the
 * previous loop. Jump start and end sounds are one-shot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CarEngineAudioCtr : MonoBehaviour
{
    const string ENGINE_TAG = "engine_audio_";
    public enum EngineAudioType
    {
        none,
        initSpeed,
        normalSpeed,
        maxSpeed,
    }

    [System.Serializable]
    public struct CarEngine
    {
        public int carType;
        public AudioClip initSpeedAudio;
        public AudioClip normalSpeedTransition;
        public AudioClip normalSpeedAudio;
        public AudioClip maxSpeedTransition;
        public AudioClip maxSpeedAudio;
    }

    /// <summary>
    /// Per car type clip sets. The first entry with a matching carType is used. With no match,
    /// nothing plays and the stage stays unchanged.
    /// </summary>
    public CarEngine[] carEngineArr;

    private EngineAudioType mEngineAudioType;

    /// <summary>
    /// Id of the loop now playing, built in PlayAudio and used to stop it.
    /// </summary>
    private string mEngineAudioId;

    /// <summary>
    /// Pending transition coroutine, stopped when the stage changes again.
    /// </summary>
    private Coroutine mDelayCoroutine;

    public AudioClip jumpStartAudio;
    public AudioClip jumpEndAudio;

    void Start()
    {
        mEngineAudioType = EngineAudioType.none;
    }

    //通过car类型和车前进速度，自动选择车引擎音效
    public void TryPlayEngineAudio(int carType, EngineAudioType engineAudioType)
    {
        if (engineAudioType == mEngineAudioType)  //速度阶段为改变时，不作处理
        {
            return;
        }
        for (int i = 0; i < carEngineArr.Length; i++)
        {
            if (carEngineArr[i].carType == carType)
            {
                TryPlayEngineAudio(engineAudioType, carEngineArr[i]);
                break;
            }
        }
    }

    public void ClearAudio()
    {
        AudioManager.GetInstance().DestroyLoopAudio(mEngineAudioId);

    }

    //根据速度变化切换音效，由低速状态切换至高速状态，需要播放过度音效
    private void TryPlayEngineAudio(EngineAudioType engineAudioType, CarEngine engine)
    {
        // Uses enum order none, initSpeed, normalSpeed, maxSpeed. Going from initSpeed to maxSpeed
        // plays maxSpeedTransition then maxSpeedAudio, while going from maxSpeed to normalSpeed
        // plays normalSpeedAudio at once.
        bool isUp = mEngineAudioType < engineAudioType;
        mEngineAudioType = engineAudioType;
        // Stopping the old coroutine keeps an earlier transition from starting its stage loop
        // after a newer stage was chosen.
        if (mDelayCoroutine != null)
        {
            StopCoroutine(mDelayCoroutine);
            mDelayCoroutine = null;
        }
        // The none stage stops the loop and plays nothing.
        if (mEngineAudioType == EngineAudioType.none)
        {
            AudioManager.GetInstance().DestroyLoopAudio(mEngineAudioId);
            return;
        }

        AudioClip transitionClip = null;
        AudioClip formalClip = null;
        // initSpeed has no transition clip, so a rise to it plays its loop directly.
        if (mEngineAudioType == EngineAudioType.initSpeed)
        {
            formalClip = engine.initSpeedAudio;
        }
        else if (mEngineAudioType == EngineAudioType.normalSpeed)
        {
            transitionClip = engine.normalSpeedTransition;
            formalClip = engine.normalSpeedAudio;
        }
        else if (mEngineAudioType == EngineAudioType.maxSpeed)
        {
            transitionClip = engine.maxSpeedTransition;
            formalClip = engine.maxSpeedAudio;
        }

        if (isUp)
        {
            if (transitionClip != null)
            {
                mDelayCoroutine = StartCoroutine(DelayPlayAudio(transitionClip, formalClip));
            }
            else
            {
                PlayAudio(formalClip);
            }
        }
        else
        {
            PlayAudio(formalClip);
        }
    }

    //延迟播放
    IEnumerator DelayPlayAudio(AudioClip transitionAudio, AudioClip formalAudio)
    {

        // The transition also starts as a loop and is replaced when the stage clip starts after
        // one clip length.
        PlayAudio(transitionAudio);
        yield return new WaitForSeconds(transitionAudio.length);
        PlayAudio(formalAudio);
    }

    //播放声音
    void PlayAudio(AudioClip clip)
    {
        AudioManager.GetInstance().DestroyLoopAudio(mEngineAudioId);
        // The stage name joins the clip name. Stage normalSpeed with clip x gives
        // engine_audio_normalSpeedx.
        mEngineAudioId = ENGINE_TAG + mEngineAudioType + clip.name;
        AudioManager.GetInstance().PlayLoopSound(mEngineAudioId, clip);
    }

    //播放跳台开始音效
    public void PlayJumpStart()
    {
        // Plays once if a clip is assigned. A missing clip is skipped.
        if (jumpStartAudio != null)
        {
            AudioManager.GetInstance().PlaySound(jumpStartAudio);
        }
    }

    //播放跳台结束音效
    public void PlayJumpEnd()
    {
        if (jumpEndAudio != null)
        {
            AudioManager.GetInstance().PlaySound(jumpEndAudio);
        }
    }
}
