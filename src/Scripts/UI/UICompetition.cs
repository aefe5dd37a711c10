/*
 * Menu for choosing a competitive mode. InitUI wires the buttons, fills the glory and user name
 * labels, and subscribes RefreshUserName to "game_data_change" so those labels follow later data
 * changes. Each mode button plays a click animation, blocks input for half a second through the
 * obstruct object, and then opens the next screen before destroying this menu. Renaming goes
 * through a UIUserName dialog with ChangeName as its OK callback; ChangeName sends the request and
 * routes the reply to the dialog's EditUserNameBack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class UICompetition : MonoBehaviour
{
    /// <summary>
    /// Dialog returned by ButtonName; ChangeName reads its entered name and passes its reply
    /// handler to the network call.
    /// </summary>
    UIUserName mChangeName;
    GameObject UIName;
    Button mButtonGroup;
    Button mButtonSingle;
    Button mButtonFace;
    GameObject mObstruct;
    /// <summary>
    /// Holds the sent name between SendName and the GetName reply, so the reply stores exactly what
    /// was sent.
    /// </summary>
    string nameTemp = string.Empty;

    public UICompetition()
    {
        
    }

    void Start()
    {


    }



    void Update()
    {
    }

    

    public static UICompetition Create()  
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UICompetition");
        UICompetition script = go.GetComponent<UICompetition>();

        script.InitUI();
        
        return script;
    }

    private delegate void ExecuteDel();

    void InitUI()
    {
        mButtonGroup = new Gow(gameObject).Find<Button>("Button_Game_Group");
        mButtonSingle = new Gow(gameObject).Find<Button>("Button_Game_Single");
        new Gow(gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
        // The lambdas use the fields set above, so each handler gets its own button's GameObject
        // for the animation.
        new Gow(gameObject).Find<Button>("Button_Game_Group").onClick.AddListener(() => { ButtonGroup(mButtonGroup.gameObject); });
        new Gow(gameObject).Find<Button>("Button_Game_Single").onClick.AddListener(() => { ButtonSingle(mButtonSingle.gameObject); });
        new Gow(gameObject).Find<Button>("Button_Name").onClick.AddListener(ButtonName);
        new Gow(gameObject).Find<Button>("pvpinfo").onClick.AddListener(ButtonInfo);
        mButtonFace = new Gow(gameObject).Find<Button>("Button_Game_FacToFace");
        mButtonFace.onClick.AddListener(()=> { ButtonFace(mButtonFace.gameObject); });
        RefreshUserName();

        EventNotificationCenter.GetInstance().AddListener("game_data_change", RefreshUserName);

        mObstruct = new Gow(gameObject).Find("obstruct");

        // The face-to-face button is hidden when the "ftfChallenge" bundle check passes.
        new Gow(gameObject).Find("Button_Game_FacToFace").SetActive(!BundleManager.CheckCtrlBundle("ftfChallenge"));

        new Gow(gameObject).Find(string.Empty);
    }

    public void RefreshUserName()
    {
        new Gow(gameObject).Find<Text>("gloryNum").text = GameData.GetInstance().glory.ToString();
        new Gow(gameObject).Find<Text>("userName").text = GameData.GetInstance().userName;
    }

    void ChangeName()
    {
        string strUrl = "edit_userName";
        JSONNode data = new JSONClass();
        // The dialog sets mNewName in its OK handler just before invoking this callback, and only
        // after JudgeName accepts the name.
        data["userName"] = mChangeName.mNewName;

        NetManager.GetInstance().Send(strUrl, data, mChangeName.EditUserNameBack);
    }

    void SendName()
    {
        // While the free marker is hidden, renaming costs gems. A balance below the configured
        // price shows a warning and returns before any request is sent.
        if (!UIName.transform.Find("free").gameObject.activeSelf)
        {
            if (GameData.GetInstance().gem < ConfigManager.GetInstance().GetValueConfig()["汽车名钻石"].AsInt)
            {
                UIPopupWarn.Create("钻石不足", null, null);
                return;
            }
        }    
        nameTemp = UIName.transform.Find("input").GetComponent<InputField>().text;
        string strUrl = string.Empty;
        JSONNode data = new JSONClass();
        data["name"] = nameTemp;
        NetManager.GetInstance().Send(strUrl, data, GetName);
    }

    public void GetName(JSONNode data)
    {
        // Only ret 0 updates the local name and closes the panel; any other code leaves state
        // unchanged.
        if (data["ret"].AsInt == 0)
        {
            GameData.GetInstance().userName = nameTemp;
            CloseUIWarn();
        }
        else
        {

        }
    }

    void CloseUIWarn()
    {
        Destroy(UIName);
        UIName = null;
    }

    void PlayClickAni(Animator ani)
    {
        ani.SetTrigger("click");
    }

    /// <summary>
    /// The obstruct object stays active for 0.5 seconds to block further clicks while the click
    /// animation plays; the action runs afterwards.
    /// </summary>
    IEnumerator DelayExecute(ExecuteDel del)
    {
        mObstruct.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        mObstruct.SetActive(false);
        del();
    }

    void ButtonBack()
    {
        Destroy(gameObject);
    }

    void ButtonSet()
    {
        UISet.Create(gameObject);
    }

    public void ButtonInfo()
    {
        UIUserLadder.Create();
    }

    public void ButtonName()
    {
        mChangeName = UIUserName.Create(false, ChangeName);
    }

    public void ButtonGroup(GameObject go)
    {
        PlayClickAni(go.GetComponent<Animator>());
        // Opens the 2v2 map chooser first, then destroys this menu.
        StartCoroutine(DelayExecute(() => {
            UIMapChoose.Create(GameType.pvp_2v2);
            ButtonBack();
        }));
    }

    public void ButtonSingle(GameObject go)
    {
        PlayClickAni(go.GetComponent<Animator>());
        StartCoroutine(DelayExecute(() => {
            UIMapChoose.Create(GameType.pvp_1v4);
            ButtonBack();
        }));
    }

    void ButtonFace(GameObject go)
    {
        PlayClickAni(go.GetComponent<Animator>());
        StartCoroutine(DelayExecute(() => {
            UIFaceToFaceGame.Create();
            ButtonBack();
        }));
    }
    
}
