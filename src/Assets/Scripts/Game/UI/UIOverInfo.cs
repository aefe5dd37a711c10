/*
 * Shows the race result screen. Creat starts the music, stores the finish callback in
 * UIButtonManager.FinishUI and runs InitUI. InitUI takes data["result"] when online and data
 * itself when offline, keeps "gloryResult", and removes the in-game view. RefreshUi fills the
 * stats from the ranks entry whose userId matches the local player. When offline, it also reports
 * the result to the server, and it then counts the total score up. Button_Ok opens UISoloOverRank
 * when gloryResult is present, otherwise it calls FinishUI, and it then destroys the screen.
 */
using SimpleJSON;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIOverInfo:MonoBehaviour
{
    public Text gradeAllText;
    public Text rankText;
    public Text timeText;
    public Text disText;
    public Text gradeText;
    public Text barrierText;
    public Image girlIcon;
    private JSONNode mjson;
    private JSONNode selfData;
    private int mgold;
    /// <summary>
    /// Whether this is non-null decides which path Button_Ok takes.
    /// </summary>
    private JSONNode mGameReusltJson;
    //pve排行榜特殊参数
    private int mMapId;
    private bool mIsOnline;
    private string mRoomId;

    void Start()
    {

    }


    public static UIOverInfo Creat(JSONNode json, bool isOnline = true, SystemDelegate.VoidDelegate finishDel = null,int mapId=0 ,string roomId="")
    {
        AudioManager.GetInstance().PlayBackMusic("Audio/BgMusic/bgm_rock");
        GameObject _ui = UIManager.GetInstance().CreateUI("UI/UIOver/UIOverInfo");

        UIOverInfo _ui_script = _ui.GetComponent<UIOverInfo>();
        // Stored before InitUI so that Button_Ok here or in UIOverAward can call it later; a null
        // argument clears any earlier callback.
        UIButtonManager.GetInstance().FinishUI = finishDel;
        _ui_script.InitUI(json, isOnline,mapId,roomId);
        return _ui_script;
    }

    private void InitUI(JSONNode data, bool isOnline,int mapId,string roomId)
    {
        mMapId =mapId;
        mRoomId = roomId;
        mIsOnline = isOnline;
        if (isOnline)
        {
            mjson = data["result"];
        }
        else
        {
            mjson = data;
        }

        mGameReusltJson = mjson["gloryResult"];


        Gow.c(this.gameObject).Find<Text>("totalword").text = ConfigManager.GetInstance().GetText("total_score");
        Gow.c(gameObject).Find<Text>("rankword").text = ConfigManager.GetInstance().GetText("rank");
        Gow.c(gameObject).Find<Text>("timeword").text = ConfigManager.GetInstance().GetText("over_time");
        Gow.c(gameObject).Find<Text>("disword").text = ConfigManager.GetInstance().GetText("over_distance");
        Gow.c(gameObject).Find<Text>("goldword").text = ConfigManager.GetInstance().GetText("over_gold");
        Gow.c(gameObject).Find<Text>("barrierword").text = ConfigManager.GetInstance().GetText("over_barrier");
        Gow.c(gameObject).Find("Button_Ok").GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("continue");


        //结束后字面上也做出退出处理
        if (PVPViewManager.GetInstance().GetInGame() != null)
        {
            Destroy(PVPViewManager.GetInstance().GetInGame().gameObject);
        }



        RefreshUi();
    }

    private void RefreshUi()
    {


        //pvp结算数据
        if (mIsOnline)
        {
            JSONArray _ranks = mjson["ranks"].AsArray; 
            // Online results scan every entry, and the last match wins. With no match the texts
            // keep their prefab values and mgold stays 0.
            for (int i = 0; i < _ranks.Count; i++)
            {
                if (_ranks[i]["userId"].Value ==PVPViewManager.GetInstance(). GetMyCarController().GetPlayerId())
                {
                    rankText.text = _ranks[i]["rank"].Value;
                    disText.text = _ranks[i]["distance"].AsInt.ToString();
                    gradeText.text = (string)_ranks[i]["gold"];
                    timeText.text = GetTime(_ranks[i]["time"].AsInt, _ranks[i]["isFinish"].AsInt);
                    mgold = _ranks[i]["allPoint"].AsInt;
                    barrierText.text = GetBarrier(_ranks[i]["destroyObstacle"].AsObject);
                    selfData = _ranks[i];
                }

            }


        }
        else
        {
            //pve结算数据
            JSONNode own = mjson;
            // Offline results fall back to the result object itself when no ranks row matches, so
            // a flat result without ranks also fills the stats.
            foreach (JSONNode row in mjson["ranks"].Childs)
                if (row["userId"].Value == PVPViewManager.GetInstance().GetMyCarController().GetPlayerId()) own = row;
            rankText.text = own["rank"].Value;
            disText.text = own["distance"].AsInt.ToString();
            timeText.text = GetTime(own["time"].AsInt, own["isFinish"].AsInt);
            gradeText.text = (string)own["gold"];
            mgold = own["allPoint"].AsInt;
            barrierText.text = GetBarrier(own["destroyObstacle"].AsObject);


            // pve结算请求
            mjson["userName"] = GameData.GetInstance().userName;
            selfData = mjson;
            OverSendJson();

        }

        Button buttonOk = Gow.c(gameObject).Find<Button>("Button_Ok");
        buttonOk.onClick.AddListener(Button_Ok);

        // Splits the total so that the count ends exactly on it. For example, 107 gives one = 7
        // and k = 5, so TotalGold shows 7, 12, … 107 over 21 steps of 0.05 s.
        int one = mgold % 20;
        StartCoroutine(TotalGold((mgold - one) / 20, one));

        
    }

    private string GetTotalGold(JSONNode data)
    {
        return 1.ToString();
    }
    /// <summary>
    /// 请求发送便携数据
    /// </summary>
    private void OverSendJson()
    {

        string _path = "ingame_report_rank";
        JSONNode _json = new JSONClass();
        JSONArray _array = new JSONArray();
        // Sends the ranks array when present, otherwise the whole result, added as a single
        // element of the outer array.
        if (mjson["ranks"] != null)
        {
            _array.Add(mjson["ranks"]);
        }
        else
        {
            _array.Add(mjson);
        }
        _json["ranks"] = _array;
        _json["gameId"] = new JSONData(mRoomId);
        _json["mapId"] = new JSONData(mMapId);
        // isElimination is sent as the string "false", not as a boolean.
        _json["isElimination"] = new JSONData("false");
        NetManager.GetInstance().Send(_path, _json, OnResult);
        
    }
    private void OnResult(JSONNode json)
    {

    }
    private IEnumerator TotalGold(int k, int mod)
    {
        for (int i = 0; i <= 20; i++)
        {
            gradeAllText.text = (i * k + mod).ToString();
            yield return new WaitForSeconds(0.05f);
        }

    }
    /// <summary>
    /// 返回结算时间 第一个为时间参数，第二个为是否成功通关 判断参数。
    /// </summary>
    /// <param name="time"></param>
    /// <param name="isFinish"></param>
    /// <returns></returns>
    private string GetTime(int time, int isFinish)
    {
        // A run with isFinish 1 shows its time as minutes and seconds; any other value shows the
        // configured "unfinished" text.
        if (isFinish == 1)
        {
            return Tools.FormatTime_MS(time);
        }
        else
        {
            return ConfigManager.GetInstance().GetText("key_Hang_in_the_air");
        }


    }
    /// <summary>
    /// 返回总共击碎障碍数目。
    /// </summary>
    /// <param name="barrier"></param>
    /// <returns></returns>
    private string GetBarrier(JSONClass barrier)
    {
        int _number = 0;
        // Adds the value of every destroyObstacle entry, each parsed from its string form. For
        // example, {"a":"2","b":"3"} gives "5".
        for (int i = 0; i < barrier.Count; i++)
        {
            _number += int.Parse((string)barrier[i]);
        }

        return _number.ToString();
    }
    public void Button_Ok()
    {
        if (mGameReusltJson!=null)
        {
            UISoloOverRank.Creat(mjson, mGameReusltJson);
        }
        else if (UIButtonManager.GetInstance().FinishUI != null)
        {
            UIButtonManager.GetInstance().FinishUI();
        }

        Destroy(gameObject);


    }

  
}
