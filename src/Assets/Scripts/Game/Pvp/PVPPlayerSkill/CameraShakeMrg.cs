// The game's own CameraShakeMrg, written from its callers: shakes the race camera (or the UI camera) with an intensity that decays each frame.
using UnityEngine;

public class CameraShakeMrg : MonoBehaviour {
    private static CameraShakeMrg mInstance;

    //调用方传入的是千分之一的值
    private const float SCALE = 0.001f;

    private Transform mTarget;
    private Vector3 mOriginPos;
    private float mIntensity = 0;
    private float mDecay = 0;

    //在场景的主摄像机上，没有时挂上
    public static CameraShakeMrg sInstance {
        get {
            // With no camera found by Camera.main this returns null, so callers get nothing to
            // shake.
            if (mInstance == null && Camera.main != null) {
                mInstance = Camera.main.gameObject.AddComponent<CameraShakeMrg>();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// AddComponent runs Awake at once, so the instance made by sInstance registers itself here;
    /// the last one to wake is the one kept.
    /// </summary>
    void Awake() {
        mInstance = this;
    }

    public void Execute(float decay, float intensity, bool isUIShake) {
        Transform target = isUIShake ? UIManager.GetInstance().cameraUI.transform : transform;
        // Stop first puts the previous target back, so a shake started during another takes the
        // resting position, not a shaken one, as its origin.
        Stop();
        mTarget = target;
        mOriginPos = target.localPosition;
        // Both come in thousandths: intensity 50 and decay 5 give offsets up to 0.05 per axis,
        // shrinking by 0.005 a frame, about 10 frames in all; a decay of 0 or less shakes until
        // the next Execute.
        mDecay = decay * SCALE;
        mIntensity = intensity * SCALE;
    }

    void Update() {
        if (mTarget == null) {
            return;
        }
        if (mIntensity <= 0) {
            Stop();
            return;
        }
        // Each offset is taken from the origin, not from the last frame's position, so the shake
        // never drifts.
        mTarget.localPosition = mOriginPos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * mIntensity;
        mIntensity -= mDecay;
    }

    void Stop() {
        if (mTarget != null) {
            mTarget.localPosition = mOriginPos;
        }
        mTarget = null;
        mIntensity = 0;
    }
}
