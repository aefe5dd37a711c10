/*
 * Shows a speedometer whose number and mask height ease toward the last value given to Refresh.
 * Refresh only stores the target. The coroutine started in Start polls it every frame and moves
 * the display there in ten one-frame steps, but only while the match reports it is in game.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UISpeedShowCtr : MonoBehaviour
{
    float mSpeedNow;

    public static UISpeedShowCtr Create(GameObject parent)
    {
        GameObject obj = Tools.createGameObjectTr("UI/UIInGame/UIani_speedometer", parent);
        UISpeedShowCtr ctr = obj.GetComponent<UISpeedShowCtr>();

        return ctr;
    }

    // Use this for initialization
    void Start()
    {
        StartCoroutine(Ani());
    }

    

    public void Refresh(float speedNow)
    {
        mSpeedNow = speedNow;
    }

    IEnumerator Ani()
    {
        int FSTime = 10;

        Text speedText = Gow.Get(this.gameObject).Find<Text>("num");
        RectTransform speedProgress = Gow.Get(this.gameObject).Find<RectTransform>("zhezhao");
        // Max speed and the mask's full height are read once when the animation starts, and later
        // changes are not picked up.
        float speedMax = PVPViewManager.GetInstance().GetMyCarController().GetCarInfo().maxSpeed;
        float speedMaskHeight = speedProgress.sizeDelta.y;
        float speedAniNow = 0;

        speedText.text = "0";

        // Collapses the mask to zero, so the gauge starts empty, matching the "0" text.
        Vector2 vec = speedProgress.sizeDelta;
        vec.y = 0;
        speedProgress.sizeDelta = vec;
        while (true)
        {
            yield return 1;

            // Outside a game the display freezes at its last value.
            if (!PVPMgrProvider.Get().GetMgr().IsInGame())
            {
                continue;
            }

            // Going from 0 to 50 moves 5 per frame over 10 frames: the text reads 5, 10 and so on
            // up to 50, and the mask reaches 50 / maxSpeed of its full height. A new target that
            // arrives during the ten steps is only used after they end.
            if (speedAniNow != mSpeedNow)
            {
                float detal = (mSpeedNow - speedAniNow) / FSTime;
                for (int FS = 0; FS < FSTime; FS++)
                {
                    speedAniNow += detal;
                    int speedInter = (int)speedAniNow;
                    speedText.text = speedInter.ToString();

                    vec = speedProgress.sizeDelta;
                    vec.y = speedAniNow / speedMax * speedMaskHeight;
                    speedProgress.sizeDelta = vec;

                    yield return 1;
                }
            }
        }
    }
}
