/*
 * Shows who is just ahead of and just behind the local car. Start attaches an item controller to
 * each of two child panels and gives both their distance thresholds. While switchController is on,
 * Update finds the car's index in the ranked list and passes each neighbour's place and distance
 * to its panel. Reaching the finish line turns the switch off and hides both panels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

public class UIApproachTipCtr : MonoBehaviour {
    private bool mSwitchController;
    private CarController mCarController;
    private UIApproachTipItemCtr mFrontTipItemCtr;
    private UIApproachTipItemCtr mBackTipItemCtr;

    public bool switchController
    {
        get { return mSwitchController; }
        set { mSwitchController = value; }
    }

    public static UIApproachTipCtr Create(GameObject parent)
    {
        GameObject obj = Tools.createGameObjectTr("UI/UIInGame/UIani_Carnear", parent);
        UIApproachTipCtr ins = obj.GetComponent<UIApproachTipCtr>();
        return ins;
    }
    // Use this for initialization
    void Start () {
        mFrontTipItemCtr = Gow.c(gameObject).Find("UIani_Anear").AddComponent<UIApproachTipItemCtr>();
        mBackTipItemCtr = Gow.c(gameObject).Find("UIani_Bnear").AddComponent<UIApproachTipItemCtr>();

        mCarController = PVPViewManager.GetInstance().GetCarController();
        // The config holds six numbers: max, blink and min distance for the front panel, then the
        // same three for the back. An array with fewer entries falls back to 300/150/80 and
        // 200/100/0.
        JSONArray tipRange = JsonUtility.GetArray((string)ConfigManager.GetInstance().GetValueConfig()["前后提示距离"]);
        if (tipRange.Count >= 6) {
            mFrontTipItemCtr.Set(tipRange[0].AsInt, tipRange[1].AsInt, tipRange[2].AsInt);
            mBackTipItemCtr.Set(tipRange[3].AsInt, tipRange[4].AsInt, tipRange[5].AsInt);
        }
        else {
            mFrontTipItemCtr.Set(300, 150, 80);
            mBackTipItemCtr.Set(200, 100, 0);
        }
    }

    private void Update() {
        // InGameUI.OnRun turns the switch on; OnResult and the finish line turn it off.
        if (!mSwitchController) {
            return;
        }

        if (mCarController.GetCarInfo().isFinishLine)
        {
            mSwitchController = false;
            mFrontTipItemCtr.gameObject.SetActive(false);
            mBackTipItemCtr.gameObject.SetActive(false);
            return;
        }

        int selfRank = -1;
        // The front neighbour sits at index - 1 and the back neighbour at index + 1. A neighbour
        // that doesn't exist closes its panel.
        List<CarInfo> playerDatas = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRankPlayers();
        for (int i = 0; i < playerDatas.Count; ++i)
        {
            if (playerDatas[i].GetPlayerId() == mCarController.GetPlayerId())
            {
                selfRank = i;
                break;
            }
        }

        int frontRank = selfRank - 1;
        int backRank = selfRank + 1;

        if (frontRank >= 0)
        {
            SetState(mFrontTipItemCtr, playerDatas[frontRank], frontRank);
        }
        else {
            mFrontTipItemCtr.Close();
        }

        if (backRank < playerDatas.Count)
        {
            SetState(mBackTipItemCtr, playerDatas[backRank], backRank);
        }
        else {
            mBackTipItemCtr.Close();
        }
    }
    private void SetState(UIApproachTipItemCtr item, CarInfo info, int rank)
    {
        // The distance is the absolute gap along y, truncated to an int; for example, y 1120
        // against 1000 gives 120. The list index becomes a 1-based place.
        int distance = (int)(info.position.y - mCarController.GetCarInfo().position.y);
        if (distance < 0)
        {
            distance = -distance;
        }
        item.SetState(rank + 1, info.GetPlayerName(), distance);
    }
}
