/*
 * Rename dialog for either the user or a car. InitUI stores the target and sets ch1 to the
 * caller's callback or to its own ChangeName, then shows a free marker or the cost. The input
 * field stays hidden until the UIComponent post-animation callback. OK validates the name with
 * JudgeName and then invokes ch1; EditUserNameBack handles the reply by updating car or user data
 * and closing the dialog on success.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using System.IO;
using System;

public class UIUserName : MonoBehaviour {
    Button mBtnOk, mBtnBack;

    bool mIsCar;
    int mCarId;
    Car mCarInfo;
    GameObject mInputGo;

    /// <summary>
    /// Set by Button_Ok before ch1 runs, so callbacks and EditUserNameBack read the name that
    /// passed validation.
    /// </summary>
    public String mNewName;

    public delegate void Change();
    /// <summary>
    /// InitUI assigns this event rather than adding to it, so it holds exactly one handler.
    /// </summary>
    public event Change ch1;

    InputField mInput;

    void Awake()
    {
        mInputGo = new Gow(gameObject).Find("InputField");
        // Ties the input field's visibility to the end of the opening animation.
        gameObject.GetComponent<UIComponent>().postAnimDel += ShowAfterAnimor;
    }

    public static UIUserName Create(bool car, Change change1 = null, int carId=0)
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UI/UIName");
        go.SetActive(true);
        UIUserName script = go.GetComponent<UIUserName>();

        script.InitUI(change1, car, carId);

        return script;
    }

    void InitUI(Change change1, bool car, int carId)
    {
        mInputGo.SetActive(false);
        mIsCar = car;
        if (change1 != null)
        {
            ch1 = change1;
        }
        else
        {
            ch1 = new Change(ChangeName);
        }
        
        new Gow(gameObject).Find<Text> ("Placeholder").text = ConfigManager.GetInstance().GetText("key_input_name");
        mCarId = carId;
        mBtnOk = new Gow(gameObject).Find<Button>("Button_OK");
        mBtnOk.onClick.AddListener(Button_Ok);
        mBtnOk.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("button_ok");
        mBtnBack = new Gow(gameObject).Find<Button>("Button_Back");
        mBtnBack.onClick.AddListener(Button_Back);
        new Gow(gameObject).Find<Text>("costword").text = ConfigManager.GetInstance().GetText("need_cost");
        if (mIsCar)
        {
            mCarInfo = CarManager.GetInstance().GetCarInfo(mCarId);
            // Any exception here, such as mCarInfo being null, shows the unlock hint and closes
            // the dialog.
            try
            {
                // A nameCount of 0 makes the rename free: the free marker shows and the cost info
                // is hidden.
                if (mCarInfo.nameCount == 0)
                {
                    new Gow(gameObject).Find("free").SetActive(true);
                    new Gow(gameObject).Find("info").SetActive(false);
                }
                else
                {
                    JSONClass cost = ConfigManager.GetInstance().mEditNameCost.AsObject;
                    ConsumableManager.GetInstance().SetRewardInfo(cost, gameObject, 1);
                }
            }
            catch
            {
                UIPopupWarn.Create(ConfigManager.GetInstance().GetText("tip_need_delock"));
                Destroy(gameObject);
            }
            
        }

        else
        {
            // Both flags use the same name-card count, so exactly one of free and info is shown.
            new Gow(gameObject).Find("free").SetActive(GameData.GetInstance().GetBag()["nameCard"].AsInt > 0);
            new Gow(gameObject).Find("info").SetActive(GameData.GetInstance().GetBag()["nameCard"].AsInt <= 0);
            JSONClass cost = ConfigManager.GetInstance().mEditNameCost.AsObject;
            ConsumableManager.GetInstance().SetRewardInfo(cost, gameObject, 1);
        }
            
    }

    void ShowAfterAnimor()
    {
        mInputGo.SetActive(true);
    }

    void ChangeName()
    {
        string strUrl = "edit_userName";
        JSONNode data = new JSONClass();
        data["userName"] = mNewName;

        NetManager.GetInstance().Send(strUrl, data, EditUserNameBack);
    }

    public void EditUserNameBack(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            if (mIsCar)
            {
                // The server returns the updated rename count for the car.
                mCarInfo.nameCount = data["count"].AsInt;
                mCarInfo.SetName(PlatformMetaData.Instance.language.ToString(), mNewName);

            }

            else
            {
                // Decremented only when the reply's cost includes nameCard, and stored back as a
                // string. Example: 3 cards and a cost of 1 leave "2".
                if (data["cost"]["nameCard"] != null)
                    GameData.GetInstance().GetBag()["nameCard"] = (GameData.GetInstance().GetBag()["nameCard"].AsInt - data["cost"]["nameCard"].AsInt).ToString();
                GameData.GetInstance().userName = mNewName;
            }



            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
            Destroy(gameObject);
        }
        else if (data["ret"].AsInt > 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]));
        }
    }

    public void Button_Ok()
    {
        mNewName = new Gow(gameObject).Find<InputField>("input").text;
        if (JudgeName(mNewName))
        {
            ch1();
        }
    }

    public void Button_Back()
    {
        Destroy(gameObject);
    }

    bool JudgeName(string name)
    {
        // The length check (bounds 6 and 12) runs before the format check; the first check that
        // fails shows its message and stops.
        if (!StrJudgeManager.JudgeNameLenth(name, 6, 12))
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("error_name_lenth"));
            return false;
        }
        if (!StrJudgeManager.JudgeUserName(name))
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("error_name_format"));
            return false;
        }

        return true;
    }
}
