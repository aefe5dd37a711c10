/*
 * Spawns "CarOpen" effect copies as children when the "touch_2_target" event fires. This happens
 * only in the normal touch state, only while this view is the last child of its parent, and at
 * most once every half second, with up to five copies held in objArray.
 */
using UnityEngine;
using System.Collections;

public class CarFrameView : MonoBehaviour {

    GameObject[] objArray = new GameObject[5];

    GameObject mCarOpen;

    private bool mIsCanTouch;

    float mTimeRecord = 0;

    // Use this for initialization
    void Start () {
        EventNotificationCenter.GetInstance().AddListener("touch_2_target", MakeASound);
        mCarOpen = Gow.GetInstance(gameObject).Find("CarOpen");
        for (int i = 0; i < objArray.Length; i++) {
            objArray[i] = null;
        }
    }

    void OnDestroy() {
        EventNotificationCenter.GetInstance().RemoveListener("touch_2_target", MakeASound);
    }

    // Update is called once per frame
    void Update () {
        // siblingIndex starts out of reach, so no later sibling counts until this object's own
        // index is found. For example, with three children and this one at index 1, i = 2 sets
        // mIsCanTouch to false; if this object is last, it stays true.
        Transform parentTr = gameObject.transform.parent;
        int siblingIndex = 999999;
        for (int i = 0; i < parentTr.GetChildCount(); i++) {
            if (parentTr.GetChild(i) == gameObject.transform) {
                siblingIndex = i;
            }
            if (i > siblingIndex) {
                mIsCanTouch = false;
                break;
            }
            mIsCanTouch = true;
        }
    }

    void MakeASound() {
        if (CarFrame.GetInstance().touchState == TouchInGameState.normal) {
            if (!mIsCanTouch) {
                return;
            }
            float timeNow = Time.time;
            // mTimeRecord starts at 0, so the first effect can only fire after half a second of
            // play time.
            if (timeNow - mTimeRecord > 0.5f) {
                StartCoroutine(CreateEffectDelay());
                mTimeRecord = timeNow;
            }
        }
    }

    IEnumerator CreateEffectDelay() {
        // Waits one frame before spawning.
        yield return 1;
        for (int i = 0; i < objArray.Length; i++) {
            // Fills the first empty slot. A destroyed copy compares equal to null under Unity's ==
            // overload, so its slot can be used again; once all five slots hold live copies,
            // nothing more spawns.
            if (objArray[i] == null) {
                GameObject go = Tools.createGameObjectTr(mCarOpen, gameObject);
                go.SetActive(true);
                objArray[i] = go;
                break;
            }
        }
    }
}
