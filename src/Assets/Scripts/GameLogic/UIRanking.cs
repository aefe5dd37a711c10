/*
 * Shows two leaderboards in one panel, a glory ranking and a ranking for one activity, and
 * switches between them with two tab buttons. Create builds the panel and calls Init, which wires
 * the buttons, opens the requested tab and writes the season end time. Each tab sends a request
 * through NetManager, and its callback fills the player's own row and feeds a sorted list of JSON
 * rows to a UIWrapScrollList, whose render delegate draws each visible row from that list. Awake
 * separately asks the server for the latest activity and, on success, replaces the activity id and
 * config. An activity id of -1 means no activity, and the activity tab then does nothing.
 */
using Assets.UI;
using SimpleJSON;
using static SystemDelegate;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Selects which tab Init opens: glory opens the glory leaderboard and activity opens the activity
/// leaderboard.
/// </summary>
public enum RankType
{
    glory ,
    activity ,
}

public class UIRanking : MonoBehaviour {

    private GameObject mRanklist;
    private GameObject mPreSelfRankItem;
    private Button mButtomBack;
    private GameObject mPreOtherRankItem;
    private GameObject mActSelfRankItem;
    private GameObject mActOtherRankItem;
    private GameObject mTimeBg;
    private string mActivitName;   
    private bool mIsGetActId = false;
    /// <summary>
    /// Config of the current activity; its GetGameType picks the activity rank icon and decides
    /// whether grades are shown as formatted times.
    /// </summary>
    private ActivityConfig mActConfig;

    private List<GameObject> goList = new List<GameObject>();
    public string gloryRank = "glory";

    public string activityRank = "activity";
    /// <summary>
    /// Glory rows in display order; OnItemRender reads them by list index, so this list is refilled
    /// and sorted before the scroll list is given its count.
    /// </summary>
    List<JSONClass> rankList = new List<JSONClass>();
    /// <summary>
    /// Activity rows in display order, read by OnActItemRender by index in the same way.
    /// </summary>
    List<JSONClass> actRankList = new List<JSONClass>();
    /// <summary>
    /// -1 means no activity; ButtonAct refuses to open the activity tab while the id holds this
    /// value.
    /// </summary>
    private int mActivitiId = -1;
    /// <summary>
    /// Asks for the latest activity; when the reply has ret 0, it overwrites the id and config that
    /// Init stored from Create's argument.
    /// </summary>
    private void Awake()
    {
        GetActivitiId();        
    }
    // Use this for initialization
    void Start()
    {
      
    }
    /// <summary>
    /// With the default arguments the glory tab opens and there is no activity id.
    /// </summary>
    public static UIRanking Create(RankType type = RankType.glory,int actId = -1)
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIRank/UIRanking");
        UIRanking ui = go.GetComponent<UIRanking>();
        ui.Init(type,actId);
        return ui;
    }
    /// <summary>
    /// The id and its config are stored before a tab handler runs, because ButtonAct checks the id
    /// and the activity renderers read the config.
    /// </summary>
    void  Init(RankType type, int actId)
    {
        mActivitiId = actId;
        mActConfig = ActivityManager.GetInstance().GetActConfig(mActivitiId);
        //自己节点
        mButtomBack = Gow.c(this.gameObject).Find<Button>("Button_Back");
        mButtomBack.onClick.AddListener(OnButtonBackFromRank);
        mPreSelfRankItem = Gow.c(this.gameObject).Find("self_rank_item");
        mPreOtherRankItem = Gow.c(this.gameObject).Find("other_rank_item");

        //活动自己节点
        mActOtherRankItem = Gow.c(this.gameObject).Find("arc_other_rank_item");
        mActSelfRankItem = Gow.c(this.gameObject).Find("arc_self_rank_item");
  
        //按钮
        Gow.c(this.gameObject).Find<Button>("ButtonGlory").onClick.AddListener((ButtonGlory));
        Gow.c(this.gameObject).Find<Button>("ButtonAct").onClick.AddListener((ButtonAct));
        //购买
        Gow.c(this.gameObject).Find<Button>("Button_Buy").onClick.AddListener((ButtonBuy));
        Gow.c(this.gameObject).Find<Text>("jiesuo").text = ConfigManager.GetInstance().GetText("unlock_car");
        mRanklist = Gow.c(this.gameObject).Find("rank_content");
        mTimeBg = Gow.c(this.gameObject).Find("timebg");

        // A request for the activity tab with id -1 opens no tab, because ButtonAct returns early,
        // so both panels stay as the prefab has them.
        if (type == RankType.glory)
        {
            ButtonGlory();
        }
        else if (type == RankType.activity)
        {
            ButtonAct();
        }
        //赛季时间
        SetSeaSonTime();
    }

    /// <summary>
    /// Takes the first part of the timestamp split from SeasonManager.overTime and places it into
    /// the season_over text template.
    /// </summary>
    void SetSeaSonTime()
    {
        mTimeBg = Gow.c(this.gameObject).Find("timebg");
        Text text=Gow.c(mTimeBg).Find<Text>("text");
        string[] split = Tools.GetTimeStamp_ch(SeasonManager.GetInstance().overTime);
        text.text = string.Format(ConfigManager.GetInstance().GetText("season_over"), split[0]);
    }
    /// <summary>
    /// rank界面返回游戏
    /// </summary>
    public void OnButtonBackFromRank()
    {
        // Also passed as both callbacks of the error popups, so any answer to a failed request
        // closes the ranking.
        GameObject.Destroy(gameObject);
    }

    /// <summary>
    /// Render callback of the glory list; the list passes a row index and a child object, and the
    /// index picks the row from rankList.
    /// </summary>
    public void OnItemRender(int index, Transform child)
    {
        child.gameObject.SetActive(true);
        JSONClass item = rankList[index];
        Gow gw = Gow.c(child.gameObject);
        //名称
        gw.Find<Text>("name").text = (string)item["userName"];
        gw.Find("name").SetActive(true);
        //排行
        int index1 = (index + 1);
        gw.Find("num1").SetActive(index1 == 1);
        gw.Find("num2").SetActive(index1 == 2);
        gw.Find("num3").SetActive(index1 == 3);
        gw.Find("num4").SetActive(index1 >= 4);
        gw.Find<Text>("num4").text = (index + 1).ToString();
        //比赛次数
        gw.Find<Text>("gameNum").text = (string)item["matchCount"];
        //荣耀
        gw.Find<Text>("glory").text = (string)item["glory"];        
        // Glory points are mapped to a ladder level, which picks the glory icon sprite.
        int rank = ConfigManager.GetInstance().GetGloryLadder(item["glory"].AsInt);
        gw.Find<Image>("Groryicon").sprite = ImageResource.LoadUIGlory(rank);
        ImageResource.LoadCarSprite(gw.Find<Image>("car"), item["carId"].AsInt,true, item["carMaterial"].AsInt);
    }
    //活动
    public void OnActItemRender(int index, Transform child)
    {
        // Render callback of the activity list, with the same position logic as OnItemRender but
        // reading actRankList and the row's name field.
        child.gameObject.SetActive(true);
        JSONClass item = actRankList[index];
        Gow gw = Gow.c(child.gameObject);
        //名称
        gw.Find<Text>("name").text = (string)item["name"];   
        //排行
        int index1 = (index + 1);
        gw.Find("num1").SetActive(index1 == 1);
        gw.Find("num2").SetActive(index1 == 2);
        gw.Find("num3").SetActive(index1 == 3);
        gw.Find("num4").SetActive(index1 >= 4);
        gw.Find<Text>("num4").text = (index + 1).ToString();
        // The rank icon path ends in the activity's game type number.
        Tools.SetImageToImage(gw.Find<Image>("Groryicon"), "UI/img/activity/rank_icon_" + mActConfig.GetGameType());

        // The grade is shown as the raw string, except for game types 2 and 5, where the integer
        // grade is passed through Tools.FormatTime_MS.
        string gradeTxt = (string)item["grade"];
        if (mActConfig.GetGameType() == 2 ||
            mActConfig.GetGameType() == 5)
        {
            int grade = item["grade"].AsInt;
            gradeTxt = Tools.FormatTime_MS(grade);
        }
        gw.Find<Text>("grade").text = gradeTxt;
        ImageResource.LoadCarSprite(gw.Find<Image>("car"), item["carId"].AsInt, true, item["material"].AsInt);
    }


    /// <summary>
    /// For true, shows the glory panel and ButtonGlory1; for false, shows the activity panel,
    /// ButtonAct1 and tip. The season time background follows the glory side.
    /// </summary>
    private void ShowGlory(bool isGlory)
    {
        Gow.c(this.gameObject).Find("gloryRank").SetActive(isGlory);
        Gow.c(this.gameObject).Find("actRank").SetActive(!isGlory);

        Gow.c(this.gameObject).Find("ButtonGlory1").SetActive(isGlory);
        Gow.c(this.gameObject).Find("ButtonAct1").SetActive(!isGlory);
        Gow.c(this.gameObject).Find("tip").SetActive(!isGlory);

        // mTimeBg is assigned in Init before the first tab switch runs.
        if (this.mTimeBg != null)
            mTimeBg.SetActive(isGlory);
    }

    private void ButtonBuy()
    {
        UIShop.CreateShop(ShopType.car);
    }
    /// <summary>
    /// 活动
    /// </summary>
    public void ButtonAct()
    {
        // Without an activity id, the visible tab is left unchanged and no request is sent.
        if (this.mActivitiId == -1)
        {
            return;
        }
        Gow activity = Gow.c(this.mActSelfRankItem);
        activity.Find<Text>("userName").text = GameData.GetInstance().userName;
      
        ShowGlory(false);
         
        // The buy warning is shown only when CarManager reports a bought car id of 0.
        Gow.c(this.gameObject).Find("buywarn").SetActive(CarManager.GetInstance().getBuyCarId() == 0);
        RequestAct();
        // The own row's car image comes from the car in the local build data and its material from
        // CarManager, not from the server reply.
        ImageResource.LoadCarSprite(activity.Find<Image>("car"), GameData.GetInstance().jsonBuildData["carId"].AsInt, true, CarManager.GetInstance().GetCarInfo(GameData.GetInstance().jsonBuildData["carId"].AsInt).materialId);
    }
    /// <summary>
    /// 战力/
    /// </summary>
    private void ButtonGlory()
    {
        Gow.c(this.gameObject).Find("buywarn").SetActive(false);
        RequestRank();
        ShowGlory(true);
    }

    /// <summary>
    /// Requests the activity leaderboard for mActivitiId; GetActivityGetRank handles the reply.
    /// </summary>
    private void RequestAct()
    {
        string node = "Activity_WebGetRank";//活动排名
        JSONClass jsonClass = new JSONClass();
        jsonClass["userId"] = GameData.GetInstance().userId;
        jsonClass["activity_id"] = new JSONData(this.mActivitiId);
        NetManager.GetInstance().Send(node, jsonClass, new NetDelegate(GetActivityGetRank));
    }

    private void GetActivityGetRank(JSONNode data)
    {
        // ret 0 fills the list and the own row, ret above 0 shows the server message, and negative
        // values leave the panel untouched.
        if (data["ret"].AsInt == 0)
        {
            ///加载自己排行榜
            Gow activity = Gow.c(this.mActSelfRankItem);
           
            Debug.Log(data["ret"]);
            JSONArray jsonArray = data["rank"].AsArray;

            // An empty rank array shows NoRank, and the list is still set up with zero children.
            if (jsonArray.Count <= 0)
            {
                Gow.c(this.gameObject).Find("NoRank").SetActive(true );
            }
            ///加载列表
            UIWrapScrollList sList = Gow.c(this.gameObject).Find("arcList").GetComponent<UIWrapScrollList>();
            actRankList.Clear();
            for(int i = 0; i < jsonArray.Count; ++i) {
                actRankList.Add(jsonArray[i].AsObject);
            }
            // Rows are sorted by their rank field, smallest first, before the scroll list learns
            // the count, so render indexes follow that order.
            actRankList.Sort(Compare);
            // The count, the row template and the render delegate are all set before the list
            // object is activated.
            sList.SetChildCount(actRankList.Count, true);
            sList.SetItem(mActOtherRankItem);
            sList.onItemRender = OnActItemRender;
            sList.gameObject.SetActive(true);
            // The player's own rank comes from the reply's user object.
            int index = data["user"]["rank"].AsInt;
            //图片
            Tools.SetImageToImage(activity.Find<Image>("Groryicon"), "UI/img/activity/rank_icon_" + mActConfig.GetGameType());

            activity.Find("num1").SetActive(index == 1);
            activity.Find("num2").SetActive(index == 2);
            activity.Find("num3").SetActive(index == 3);
            activity.Find("num4").SetActive(index >= 4 );
            activity.Find<Text>("num4").text = (string)data["user"]["rank"];
            // A point of 0 or less shows the tip_ranking_fail text instead of a number.
            string pointTxt = data["user"]["point"].AsInt >0 ? (string)data["user"]["point"] : ConfigManager.GetInstance().GetText("tip_ranking_fail");
            if (mActConfig.GetGameType() == 2 ||
                mActConfig.GetGameType() == 5)
            {
                // The parse runs only for a positive point, so pointTxt then holds the digits and
                // never the fallback text.
                if (data["user"]["point"].AsInt > 0)
                {
                    int grade = int.Parse(pointTxt);
                    pointTxt = Tools.FormatTime_MS(grade);
                }
            }
            activity.Find<Text>("grade").text = pointTxt;
            // Ranks from 100 to 9998 show "99+"; e.g. rank 150 keeps num4 active and replaces its
            // text 150 with 99+.
            if (data["user"]["rank"].AsInt > 99 && data["user"]["rank"].AsInt < 9999)
            {
                activity.Find<Text>("num4").text = "99+";
            }
            // Rank 0, or 9999 and above, turns every marker off in the lines above, so num4 is
            // forced on here and shows "?".
            if (index == 0 || index >= 9999)
            {
                activity.Find("num4").SetActive(true);
                activity.Find<Text>("num4").text = "?";
            }
        }
        else if (data["ret"].AsInt > 0)
        {
            // The message key is "net_" followed by the ret code; both popup callbacks close the
            // ranking.
            UIPopupIf.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]),this.OnButtonBackFromRank, this.OnButtonBackFromRank   );
        }
    }
    //获取活动id    
    private void GetActivitiId()
    {
        // Requests the latest activity with an empty body; SetActivitiId handles the reply.
        string node = "Activity_get_last";
        JSONClass jsonClass = new JSONClass();
        NetManager.GetInstance().Send(node, jsonClass, (this.SetActivitiId));
    }
    /// <summary>
    /// On ret 0, takes the activity name, id and config from the reply and writes the name on both
    /// activity buttons; the flag at the end is set whatever ret is.
    /// </summary>
    private void SetActivitiId(JSONNode data)
    {
        if (data["ret"].AsInt == 0)
        {
            mActivitName = data["actName"];
            mActivitiId = data["actId"].AsInt;
            mActConfig = ActivityManager.GetInstance().GetActConfig(mActivitiId);
            GameObject actButton = Gow.c(this.gameObject).Find("ButtonAct");
            GameObject acttopButton = Gow.c(this.gameObject).Find("ButtonAct1");
            Gow.c(actButton).Find<Text>("name").text = mActivitName;
            Gow.c(acttopButton).Find<Text>("name").text = mActivitName;
            
        }
        mIsGetActId = true;
    }
    //战力排行榜
    void RequestRank()
    {
        Debug.Log("sendid");
        // Requests the glory leaderboard with an empty body; GetRankList handles the reply.
        string node = "get_rank";
        JSONClass jsonClass = new JSONClass();
        NetManager.GetInstance().Send(node, jsonClass,(this.GetRankList));
    }
    //获取战力排行榜
    public void GetRankList(JSONNode data)
    {
        // ret 0 fills the own row and the list; ret above 0 shows the server message, and
        // answering that message closes the panel.
        if (data["ret"].AsInt == 0)
        {
            //加载自己排行榜
            mPreSelfRankItem.SetActive(true);
            Gow gw = Gow.c(mPreSelfRankItem);
            // The own-row markers are children named 1 to 4, unlike num1 to num4 in list rows;
            // ranks 1 to 3 show a marker, and 4 and above show the number.
            int index = data["self"]["rank"].AsInt;
            gw.Find("1").SetActive(index == 1);
            gw.Find("2").SetActive(index == 2);
            gw.Find("3").SetActive(index == 3);
            gw.Find("4").SetActive(index >= 4);
            gw.Find<Text>("4").text = (string)data["self"]["rank"];

            // Ranks above 99 show "99+"; there is no "?" case here, so rank 0 leaves all four
            // markers hidden.
            if (data["self"]["rank"].AsInt >99)
            {
                gw.Find<Text>("4").text = "99+";
            }
          
            Image itemImage = gw.Find<Image>("car");
            ImageResource.LoadCarSprite(itemImage, data["self"]["carId"].AsInt,true, data["self"]["carMaterial"].AsInt);
            //荣耀
            gw.Find<Text>("glory").text = (string)data["self"]["glory"];                
            int rank = ConfigManager.GetInstance().GetGloryLadder(data["self"]["glory"].AsInt);
            gw.Find<Image>("Groryicon").sprite = ImageResource.LoadUIGlory(rank);
            //比赛场次
            gw.Find<Text>("gameNum").text = (string)data["self"]["matchCount"];
            Debug.Log(data["ret"]);
            JSONArray jsonArray = data["rank"].AsArray;
            rankList.Clear();
            for (int i = 0; i < jsonArray.Count; ++i)
            {
                rankList.Add(jsonArray[i].AsObject);
            }
            // Sorted by the rank field, smallest first, before the count reaches the scroll list.
            rankList.Sort(Compare);
            JSONClass jsonclass = data["self"].AsObject;
            gw.Find<Text>("name").text = GameData.GetInstance().userName;
            ///卡片
            ImageResource.LoadCarSprite(itemImage, GameData.GetInstance().jsonBuildData["carId"].AsInt,true , CarManager.GetInstance().GetCarInfo(GameData.GetInstance().jsonBuildData["carId"].AsInt).materialId );
           ///加载列表
            UIWrapScrollList sList = Gow.c(this.gameObject).Find("gloryList").GetComponent<UIWrapScrollList>();
            sList.SetChildCount(rankList.Count, true);
            sList.SetItem(mPreOtherRankItem);
            sList.onItemRender = OnItemRender;
            sList.gameObject.SetActive(true);
        }
        else if (data["ret"].AsInt > 0)
        {
            UIPopupIf.Create(ConfigManager.GetInstance().GetText("net_" + (string)data["ret"]), this.OnButtonBackFromRank, this.OnButtonBackFromRank);
        }
    }
 

    /// <summary>
    /// Orders rows by their rank field, smaller first; e.g. comparing rank 3 with rank 1 returns 1,
    /// so rank 1 sorts ahead.
    /// </summary>
    int Compare(JSONClass json1 ,JSONClass json2)
    {
        if (json1["rank"].AsInt >= json2["rank"].AsInt)
        {
            return 1;
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Coroutine that only waits i seconds.
    /// </summary>
    IEnumerator WaitForSecond(int i)
    {
        yield return new WaitForSeconds(i);
    }
}
