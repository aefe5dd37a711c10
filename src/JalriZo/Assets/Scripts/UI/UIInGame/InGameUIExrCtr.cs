/*
 * Shows extra short-lived in-race popups as children of the InGameUI object: warnings, added time,
 * low speed energy and eliminations. Start sets AddSpeedSkillCastEvent as the car's onAddSpeedDel,
 * replacing any earlier handler, and adds CreateEliminate to the exit-game callback. It also
 * creates the circle counter only when the rule's circle limit is above 1.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class InGameUIExrCtr : MonoBehaviour {
    private GameObject mArcadeFinishWarningObj;
    private GameObject mSpeedNoEnoughObj;

    private void Start()
    {
        PVPViewManager.GetInstance().GetCarController().onAddSpeedDel = AddSpeedSkillCastEvent;
        PVPCtrlManager.GetInstance().onExitGameDel += CreateEliminate;
        if (PVPMgrProvider.Get().GetMgr().GetPvpRule().GetLimitCircle() > 1)
        {
            UICircleCtr.Create(gameObject);
        }
    }

    public void TryCreateArcadeFinishWarning()
    {
        if (mArcadeFinishWarningObj == null)
        {
            // Created once and kept in the field, so repeated calls do nothing while the warning
            // exists.
            mArcadeFinishWarningObj = Tools.CreateUI(Tools.createGameObject("UI/UIInGame/UIani_jinggao"), gameObject);
        }
    }

    public void TryDestroyArcadeFinishWarning()
    {
        if (mArcadeFinishWarningObj != null)
            GameObject.Destroy(mArcadeFinishWarningObj);
    }
    public void CreateBombWarning()
    {
        int appearTime = ConfigManager.GetInstance().GetValueConfig()["轰炸预警时间"].AsInt;
        GameObject warning = Tools.CreateUI(Tools.createGameObject("UI/UIInGame/UIani_jinggao"), gameObject);
        // Unlike the arcade warning, this one is not tracked. It removes itself after the
        // configured "轰炸预警时间" value, in seconds.
        GameObject.Destroy(warning, appearTime);
    }

    public void CreateAddTimeUI(int time)
    {
        GameObject addTimeObj = Tools.createGameObjectTr("UI/UIInGame/UIani_AddTime", gameObject);
        // For example, time 15 shows "+15" followed by the localized "second" text, and the popup
        // is removed after 2 seconds.
        Gow.c(addTimeObj).Find<Text>("num").text = "+" + time + ConfigManager.GetInstance().GetText("second");
        GameObject.Destroy(addTimeObj, 2.0f);
    }
    private void AddSpeedSkillCastEvent(bool isSuccess)
    {
        // Only failed casts show the tip, and not while a previous tip is still alive. The message
        // is formatted with the configured "前倾使用下限" value.
        if (!isSuccess && mSpeedNoEnoughObj == null)
        {
            mSpeedNoEnoughObj = Tools.createGameObjectTr("UI/UIInGame/UIani_lackofenergy", gameObject);
            Gow.c(mSpeedNoEnoughObj).Find<Text>("word").text = ConfigManager.GetInstance().GetText("speed_energy_unenough_tip");
            Gow.c(mSpeedNoEnoughObj).Find<Text>("word2").text = string.Format(ConfigManager.GetInstance().GetText("speed_energy_unenough_msg"),
                ConfigManager.GetInstance().GetValueConfig()["前倾使用下限"].Value);
            GameObject.Destroy(mSpeedNoEnoughObj, 2.0f);
        }
    }
    private void CreateEliminate(JSONNode json)
    {
        // The eliminating player is looked up by the json's userId, and the name is passed to the
        // popup.
        CarInfo killer = PVPViewManager.GetInstance().GetCarController(json["userId"].Value).GetCarInfo();
        string killerName = killer.GetPlayerName();

        UIEliminateCtr.Create(gameObject, killerName);
    }
}
