/*
 * A singleton behaviour that watches for finger touches, or left clicks off-device, on a
 * transparent box over the car. On mobile it broadcasts "touch_2_target" and plays the front-light
 * effect once enough fingers are inside the box; with the mouse it broadcasts on a click inside
 * the box and plays the light on any click. The number of fingers needed comes from config and
 * depends on the current TouchInGameState, which also sets where the box sits. Start caches the
 * light controller and colour background, which SetState and CloseColorActive rely on, and then
 * sets the initial state.
 */
using UnityEngine;
using System;
public class CarFrame : MonoBehaviour {
    
    public BoxCollider2D touchBox;

    public GameObject offsetObj;

    private static CarFrame sInstance = null;

    private GameLightCtr mLightCtr;

    private GameObject mColorBg;

    private Vector2 mOldPostion;

    private Vector2 mNewPostion;
    
    private TouchInGameState mTouchState;

    private int mCurTouchCount = 0;

    private Vector3 mColliderOriPos = Vector3.zero;

    private TouchPhase mCurTouchPhase = TouchPhase.Stationary;

    public TouchInGameState touchState {
        get { return mTouchState; }
    }

    #region Unity_API
    /// <summary>
    /// Returns null before Start has run and after this object is destroyed.
    /// </summary>
    public static CarFrame GetInstance() {
        return sInstance;
    }

    public GameLightCtr GetLightCtr() {
        return mLightCtr;
    }

    private const float ios5Scale = 1.3f;
    private const float ios6Scale = 1.2f;
    private const float ios7Scale = 1.0f;
    private bool IsInIos5() {
        return false;
    }
    private bool IsInIos6() {
        return false;
    }
    // Use this for initialization
    void Start () {
        sInstance = this;
        mLightCtr = Gow.GetInstance(gameObject).Find<GameLightCtr>("sign");
        mColorBg = Gow.GetInstance(gameObject).Find("car_bg_car");

        // Alpha 0 hides the box's image, but the collider still takes touches.
        touchBox.gameObject.GetComponent<UnityEngine.UI.Image>().color = new Color(1.0f, 1.0f,1.0f, 0.0f);
        // Remembered so SetTouchInGameState can move the box relative to this spot instead of
        // adding offsets together.
        mColliderOriPos = touchBox.gameObject.transform.localPosition;
        mLightCtr.SwitchEntityCar();
        Show(true);
        SetState(false);
        SetTouchInGameState(TouchInGameState.normal, false);
    }

    private bool IsInBoxCollider2D(Vector3 touchPosition, BoxCollider2D touchColliderBox) {
        // The screen point goes through the UI camera. Its z is then set to the collider's own z,
        // so Bounds.Contains tests only x and y and is not thrown off by depth.
        Vector3 vector3 = UIManager.GetInstance().cameraUI.ScreenToWorldPoint(touchPosition);
        vector3.z = touchColliderBox.transform.position.z;
        return touchColliderBox.bounds.Contains(vector3);
    }

    void OnDestroy() {
        sInstance = null;
    }

    public void Show(bool isActive) {
        gameObject.SetActive(isActive);
        if (isActive) {
            if (IsInIos5()) {
                offsetObj.transform.localScale = new Vector3(ios5Scale, ios5Scale, ios5Scale);
            } else if (IsInIos6()) {
                offsetObj.transform.localScale = new Vector3(ios6Scale, ios6Scale, ios6Scale);
            } else {
                offsetObj.transform.localScale = new Vector3(ios7Scale, ios7Scale, ios7Scale);
            }
        }
    }

    // Update is called once per frame
    void Update () {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
            // Counts touches inside the box and stops once mCurTouchCount is reached. For example,
            // if 2 are needed, one finger inside does nothing and two fingers fire the event.
            int touchCount = 0;
            Vector2[] arrTouchPositions = new Vector2[2];
            for (int i = 0; i < Input.touchCount; i++) {
                Touch touchTemp = Input.GetTouch(i);
                if (IsInBoxCollider2D(touchTemp.position, touchBox)) {
                    arrTouchPositions[touchCount] = touchTemp.position;
                    touchCount++;
                    if (touchCount >= mCurTouchCount) {
                        break;
                    }
                }
            }
            if (touchCount == 0) {
                return;
            }
            // Nothing here checks the touch phase, so the event and effect repeat on every frame
            // that the required fingers stay in the box.
            if (touchCount == mCurTouchCount) {
                EventNotificationCenter.GetInstance().Broadcast("touch_2_target");
                if (mLightCtr.isActiveAndEnabled) {
                    mLightCtr.PlayEffect(EntityCarEffectType.frontLight, 1);
                }
            }
        } else {
            if (Input.GetMouseButtonDown(0)) {
                if (IsInBoxCollider2D(Input.mousePosition, touchBox)) {
                    EventNotificationCenter.GetInstance().Broadcast("touch_2_target");
                }
                if (mLightCtr.isActiveAndEnabled) {
                    mLightCtr.PlayEffect(EntityCarEffectType.frontLight, 1);
                }
            }
        }
    }
    #endregion

    public void SetState(bool isBattle) {
        Show(true);
        // In battle the light controller is shown and the colour background is hidden; outside
        // battle it is the other way round.
        mLightCtr.gameObject.SetActive(isBattle);
        mColorBg.SetActive(!isBattle);
    }

    public void CloseColorActive()
    {
        mColorBg.SetActive(false);
    }

    public void SetTouchInGameState(TouchInGameState touchInGameState, bool isEntityCar = false) {
        // Setting the same state again returns early, so the config is not reread and the box is
        // not moved.
        if (mTouchState == touchInGameState) {
            return;
        }
        mTouchState = touchInGameState;
        SimpleJSON.JSONArray touchTimeArray = null;
        if (isEntityCar) {
            touchTimeArray = JsonUtility.GetArray((string)ConfigManager.GetInstance().GetValueConfig()["touchNumEntity"]);
        } else {
            touchTimeArray = JsonUtility.GetArray((string)ConfigManager.GetInstance().GetValueConfig()["touchNumVir"]);
        }
        // Each config array is indexed by state. For example, with isEntityCar true and state run,
        // the count is touchNumEntity[1]. Any state other than cd or run uses touchNumInit.
        if (mTouchState == TouchInGameState.cd) {
            mCurTouchCount = touchTimeArray[0].AsInt;
        } else if (mTouchState == TouchInGameState.run) {
            mCurTouchCount = touchTimeArray[1].AsInt;
        } else {
            mCurTouchCount = ConfigManager.GetInstance().GetValueConfig()["touchNumInit"].AsInt;
        }
        // A count of 0 from config falls back to two fingers.
        if (mCurTouchCount == 0) {
            mCurTouchCount = 2;
        }
        
        // This depends on the enum order. States at or after run keep the box where it started,
        // and earlier states lower it by 70 local units.
        if (mTouchState >= TouchInGameState.run) {
            touchBox.gameObject.transform.localPosition = mColliderOriPos;
        } else {
            touchBox.gameObject.transform.localPosition = mColliderOriPos + new Vector3(0.0f, -70, 0);
        }
    }
}
