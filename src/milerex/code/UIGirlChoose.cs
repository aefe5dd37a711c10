/*
 * Screen for browsing the configured girls in a paged scroll list, equipping one and unlocking
 * ones not yet owned. InitUI wires the buttons and InitPages starts StartImpl, which a frame later
 * clones one page per config, scrolls to the equipped girl and hooks OnPageChange.
 * mSelectGirlIndex is the shared state: page changes update it and RefreshGirlInfo re-reads it to
 * redraw the skill panel and choose between the select and unlock buttons. Selecting sends
 * "girl_select" and unlocking sends "girl_unlock" after a cost check and a confirm dialog; each
 * reply updates GirlManager.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using BJ.EasyAR;
using SimpleJSON;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIGirlChoose : MonoBehaviour
{
    Text mTextSkillName;
    Text mTextSkillTime;
    Text mTextSkillInfo;
    GameObject mSkillIcon;
    Image mImgSkillIcon;

    GameObject mGirlChooseObj;

    Button mButtonOk;
    GameObject mButtonDeblock;

    GameObject mButtonBack;

    JSONNode mCurrentGirlJson = new JSONClass();
    int mCurrentGirlType;
    JSONClass mCostJson;

    /// <summary>
    /// Index in girlConfigJson's key order, which is also the page order; it stays 0 if no config
    /// matches the equipped type.
    /// </summary>
    int mSelectGirlIndex;

    ScrollPage mScrollPage;
    GameObject mGirlContainer;

    public static UIGirlChoose CreateGirlChoose()
    {
        GameObject obj = UIManager.GetInstance().CreateUI("UI/UI/UIGirlChoose");
        UIGirlChoose item = obj.GetComponent<UIGirlChoose> ();
        item.InitUI ();
        return item;
    }

    void InitUI()
    {
        mTextSkillTime = Gow.c(gameObject).Find<Text>("skill_add_time");

        Gow.c (gameObject).Find<Button> ("Button_NewGuide").onClick.AddListener (Button_NewGuide);
        Gow.c(gameObject).Find<Text>("textword").text = ConfigManager.GetInstance().GetText("key_skill_effect");

        // The new-guide button is hidden when the bundle check for "newGuide" returns true.
        if(BundleManager.CheckCtrlBundle("newGuide")) {
            Gow.c (gameObject).Find ("Button_NewGuide").SetActive (false);
        }

        mGirlChooseObj = Gow.c (gameObject).Find ("girl_choose");

        mTextSkillInfo = Gow.c (gameObject).Find<Text > ("skill_info");

        mButtonOk = Gow.c (gameObject).Find<Button> ("Button_Ok");
        mButtonOk.onClick.AddListener (Button_Ok);

        mButtonDeblock = Gow.c (gameObject).Find ("Button_Deblock");
        mButtonDeblock.GetComponent<Button> ().onClick.AddListener (Button_Deblock);

        mButtonBack = Gow.c (gameObject).Find ("Button_Back");
        mButtonBack.GetComponent<Button> ().onClick.AddListener (Button_Back);

        InitPages();
    }

    void InitPages()
    {
        Gow gow = Gow.c(gameObject);

        mScrollPage = gow.Find<ScrollPage>("girl_scroll_page_list");
        mGirlContainer = gow.Find ("girlContainer");
        mPreGirlSpineItem = gow.Find ("girl_page");
        gow.PostPrefab (mPreGirlSpineItem);

        StartCoroutine(StartImpl());
    }

    GameObject mPreGirlSpineItem;
    IEnumerator StartImpl()
    {
        yield return 1;

        int selectGirlId = GirlManager.GetInstance().girlType;

        JSONClass girlConfigs = ConfigManager.GetInstance().girlConfigJson;
        for (int i = 0; i < girlConfigs.Count; i++)
        {
            JSONNode girlConfig = girlConfigs[girlConfigs.GetKey(i)];
            int girlType = girlConfig["girl"].AsInt;

            // Pages are appended in config order, and ShowGirl relies on child i of the container
            // being the clone for config i.
            GameObject girlspineitem = Tools.createGameObjectTr(mPreGirlSpineItem, mGirlContainer);
            girlspineitem.SetActive(true);
            GameObject girlHolder = Gow.c (girlspineitem).Find ("GirlHolder");
            BJUtility.PurgeChildren(girlHolder);
            GameObject girlObject = ImageResource.LoadUIGirl(girlHolder, girlType);
            // Only the equipped girl's model stays active; the others stay hidden until their page
            // is selected.
            if(selectGirlId == girlType) {
                mSelectGirlIndex = i;
                ShowGirl (i, true);
            } else {
                ShowGirl (i, false);
            }

        }
        mScrollPage.SetPageIndex (mSelectGirlIndex);

        mScrollPage.OnPageChanged += OnPageChange;
        RefreshGirlInfo();
    }

    /// <summary>
    /// Toggles the loaded model, the first child of the page's GirlHolder, which StartImpl purged
    /// before loading.
    /// </summary>
    private void ShowGirl(int index, bool isActive) {
        GameObject child = mGirlContainer.transform.GetChild (index).gameObject;
        GameObject parent = Gow.c(child).Find("GirlHolder");
        Transform trans = parent.transform.GetChild(0);
        trans.gameObject.SetActive(isActive);
    }

    private void RefreshGirlInfo()
    {
        JSONClass girlConfigs = ConfigManager.GetInstance().girlConfigJson;
        JSONNode girlConfig = girlConfigs[girlConfigs.GetKey(mSelectGirlIndex)];
        mCurrentGirlType = girlConfig["girl"].AsInt;
        // Types at or above 12050 use the skill2 panel and the rest use the skill panel; the
        // unused panel is hidden and the icon and name texts are read from the chosen one.
        if(mCurrentGirlType >= 12050) {
            mSkillIcon = Gow.c (gameObject).Find ("skill2");
            Gow.c (gameObject).Find ("skill").SetActive (false);
        } else {
            mSkillIcon = Gow.c (gameObject).Find ("skill");
            Gow.c (gameObject).Find ("skill2").SetActive (false);
        }
        mSkillIcon.SetActive (true);
        mImgSkillIcon = Gow.c(mSkillIcon).Find<Image>("skill_icon");
        mTextSkillName = Gow.c(mSkillIcon).Find<Text>("skill_name");
        // When the viewed girl is already equipped, the choose marker shows, the OK label switches
        // to the playing text and the button is disabled.
        mGirlChooseObj.SetActive (mCurrentGirlType == GirlManager.GetInstance ().girlType);
        Gow.c (mButtonOk.gameObject).Find<Text> ("word").text = ConfigManager.GetInstance().GetText( "button_enter" ); //        选择
        if (mCurrentGirlType == GirlManager.GetInstance ().girlType) {
            Gow.c (mButtonOk.gameObject).Find<Text> ("word").text =  ConfigManager.GetInstance().GetText( "button_playing"); //            正在使用
        }
        mButtonOk.interactable = !(mCurrentGirlType == GirlManager.GetInstance().girlType);

        ShowGirl(mSelectGirlIndex, true);

        mCurrentGirlJson = ConfigManager.GetInstance().GetSkillConfig(mCurrentGirlType);
        mSkillIcon.SetActive(true);


        mImgSkillIcon.overrideSprite = ImageResource.LoadSkillSprite(mCurrentGirlType);

        // Skill type 12000 shows a count from its config followed by the time text; any other type
        // shows a duration with an "s" suffix.
        if(mCurrentGirlJson["type"].AsInt == 12000) {
            Gow.c (gameObject).Find<Text>( "skill_item_intro" ).text = ConfigManager.GetInstance().GetText( "key_time" );
            mTextSkillTime.text = (string)mCurrentGirlJson["抵挡次数"] + ConfigManager.GetInstance().GetText( "time" ); //            次
        } else {
            Gow.c (gameObject).Find<Text>( "skill_item_intro" ).text = ConfigManager.GetInstance().GetText( "key_duration" );
            mTextSkillTime.text = (string)mCurrentGirlJson["时间"] + "s";
        }


        // The name and description come from keys formed by the language enum's name plus "Name"
        // or "Explain".
        string lang = PlatformMetaData.Instance.language.ToString();
        mTextSkillName.text = mCurrentGirlJson[lang + "Name"];
        mTextSkillInfo.text = mCurrentGirlJson[lang + "Explain"];

        // A girl with a GirlManager config counts as owned and gets the OK button; otherwise the
        // unlock button shows and the costGem string is parsed as JSON into mCostJson for
        // Button_Deblock.
        if (GirlManager.GetInstance().GetGirlConfig(mCurrentGirlType) != null)
        {
            mButtonOk.gameObject.SetActive(true);
            mButtonDeblock.SetActive(false);
        }
        else
        {
            mButtonOk.gameObject.SetActive(false);
            mButtonDeblock.SetActive(true);
            mCostJson = JSONNode.Parse((string)ConfigManager.GetInstance().GetSkillConfig(mCurrentGirlType)["costGem"]).AsObject;
            ConsumableManager.GetInstance().SetRewardInfo(mCostJson, mButtonDeblock);
        }
    }

    /// <summary>
    /// Hides the model of the page being left before switching the index, so after the refresh only
    /// the new page's model is active.
    /// </summary>
    void OnPageChange(int selectPage)
    {
        ShowGirl(mSelectGirlIndex, false);
        mSelectGirlIndex = selectPage;

        RefreshGirlInfo();
    }


    void SendChooseGirl()
    {
        string cmd = "girl_select";
        JSONNode sendData = new JSONClass();
        sendData ["girlType"] = mCurrentGirlType.ToString();
        NetManager.GetInstance().Send(cmd, sendData, GetChooseGirl);
    }

    //read back
    public void GetChooseGirl(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            GirlManager.GetInstance().girlType = mCurrentGirlType;
            UIPopupInfo.Create( ConfigManager.GetInstance().GetText("net_success") );
            Gow.c (gameObject).Find ("girl_choose").SetActive (true);
            JSONNode audioNode = ConfigManager.GetInstance().GetGirlAudioVale( mCurrentGirlType );
            // The voice file is looked up per girl and per language under Audio/GirlAudio.
            AudioManager.GetInstance().PlaySoundEffect("Audio/GirlAudio/" + PlatformMetaData.Instance.language.ToString() + "/" + (string)audioNode["choose"]);
        }
        else
        {
            UIPopupWarn.Create(data["info"]);
        }
    }

    void SendUnLockGirl()
    {
        string cmd = "girl_unlock";
        JSONNode sendData = new JSONClass();
        sendData ["girlType"] = mCurrentGirlType.ToString();
        NetManager.GetInstance().Send(cmd, sendData, Get_UnLockGirl);
    }

    public void Get_UnLockGirl(JSONNode data)
    {
        if (data ["ret"].AsInt == 0)
        {
            GirlManager.GetInstance().AddGirl(data["girl"]);
            // Redraws the panel so the buttons follow the updated GirlManager state.
            RefreshGirlInfo();
        }
        else if (data ["ret"].AsInt > 0)
        {
            string word = "net_" + (string)data ["ret"];
            UIPopupWarn.Create( ConfigManager.GetInstance().GetText(word));
        }
    }

    public void Button_Back()
    {
        Destroy(gameObject);
    }


    public void Button_Ok()
    {
        SendChooseGirl();
        // Disabled at once so a second press can't send another request before the reply.
        mButtonOk.interactable = false;
    }

    public void Button_Deblock()
    {
        // Nothing is sent when the bag can't cover mCostJson, and the server is only asked after
        // the confirm dialog.
        if( !GameData.GetInstance().CheckBag(mCostJson) ) {
            UIPopupInfo.Create( ConfigManager.GetInstance().GetText("no_money") );
            return;
        }

        // Only the first cost entry is shown: for a cost {"gem":"100"} the text is delock_1's
        // text, then 100, then the text for key gem; int.Parse needs that amount to be an integer
        // string.
        string word = ConfigManager.GetInstance().GetText ("delock_1") + int.Parse (mCostJson [mCostJson.GetKey (0)]).ToString () + ConfigManager.GetInstance ().GetText (mCostJson.GetKey (0));
        UIPopupIf.Create(word, SendUnLockGirl );
    }

    public void Button_NewGuide() {
        UINewGuide.Create (gameObject.name);
    }
}
