/*
 * Entry screen for the current competition, laid out from SemifinalManager's code. With code 1 it
 * shows the final texts and the go button requests "get_semifinals_situation". With any other code
 * it shows the semifinal texts and the go button opens the final rank. The "top" and "top2"
 * banners follow codes 1 and 2, so any other code shows neither. The server reply chooses between
 * the info screen, the vote screen and an error popup.
 */
using SimpleJSON;
using UnityEngine;

public class UIEightcraftMain : MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
	}

    public static UIEightcraftMain Create()
    {
        GameObject o = UIManager.GetInstance().CreateUI("UI/Eightcraft/EightcraftMain");
        UIEightcraftMain script = o.GetComponent<UIEightcraftMain>();
        script.Init();

        return script;
    }

    void Init() {     
		Gow.c(this.gameObject).Find<UnityEngine.UI.Button>("Button_Old").onClick.AddListener(OldActivity);
        Gow.c(this.gameObject).Find<UnityEngine.UI.Button>("Button_guess").onClick.AddListener(ButtonVote);
        GameObject go = Gow.c(this.gameObject).Find("Button_go");
        Gow.c(this.gameObject).Find<UnityEngine.UI.Button>("Button_Rank").onClick.AddListener(ButtonRank);
        if (SemifinalManager.GetInstance().code == 1) //决赛
        {
            Gow.c(this.gameObject).Find<UnityEngine.UI.Text>("semiTime").text = ConfigManager.GetInstance().GetText("tip_final_time");
			Gow.c(this.gameObject).Find<UnityEngine.UI.Text>("semiCondition").text = ConfigManager.GetInstance().GetText("tip_final_content_1");
			Gow.c(this.gameObject).Find<UnityEngine.UI.Text>("semiRule").text = ConfigManager.GetInstance().GetText("tip_final_content_2");
			Gow.c(this.gameObject).Find<UnityEngine.UI.Text>("semiContent").text = ConfigManager.GetInstance().GetText("tip_final_content_3");
            Gow.c(go).Find<UnityEngine.UI.Button>("Button_go").onClick.AddListener(ButtonEnterEightcraft);
            Gow.c(go).Find<UnityEngine.UI.Text>("word").text = ConfigManager.GetInstance().GetText("tip_enter_game");
			// The rank button is hidden in final mode; in semifinal mode it stays visible and
			// opens UIEightcraftRank.
			Gow.c(this.gameObject).Find("Button_Rank").SetActive(false);
        }
        else                        //半决赛
        {
            Gow.c(this.gameObject).Find<UnityEngine.UI.Text>("semiTime").text = ConfigManager.GetInstance().GetText("tip_semi_time");
            Gow.c(this.gameObject).Find<UnityEngine.UI.Text>("semiCondition").text = ConfigManager.GetInstance().GetText("tip_semi_content_1");
            Gow.c(this.gameObject).Find<UnityEngine.UI.Text>("semiRule").text = ConfigManager.GetInstance().GetText("tip_semi_content_2");
            Gow.c(this.gameObject).Find<UnityEngine.UI.Text>("semiContent").text = ConfigManager.GetInstance().GetText("tip_semi_content_3");
            Gow.c(go).Find<UnityEngine.UI.Button>("Button_go").onClick.AddListener(ButtonFinalRank);
            Gow.c(go).Find<UnityEngine.UI.Text>("word").text = ConfigManager.GetInstance().GetText("tip_competition_rank");
        }
        Gow.c(this.gameObject).Find<UnityEngine.UI.Button>("Button_back").onClick.AddListener(ButtonBack);
        Gow.c(this.gameObject).Find("top").SetActive(SemifinalManager.GetInstance().code == 1);
        Gow.c(this.gameObject).Find("top2").SetActive(SemifinalManager.GetInstance().code == 2);
    }
    void ButtonFinalRank() {
        UIFinalRank.Create();
    }

    private void ButtonBack()
	{
		Destroy(this.gameObject);
	}

    //决赛界面
    void ButtonEnterEightcraft() {
        // Sends an empty request; the reply carries the rank, "surplusMatchCount" and "semi_info"
        // that UIEightcraftInfo reads.
        string path = "get_semifinals_situation";
        JSONNode jsonSend = new JSONClass();
        NetManager.GetInstance().Send(path, jsonSend, EnterEightcraftResult);
    }

    //进入决赛的回调
    void EnterEightcraftResult(JSONNode data) {
        int ret = data["ret"].AsInt;
        if (ret == 0)
        {
            // The info screen is built from the same payload before the manager stores the rank
            // and count and broadcasts "semiInfoChange".
            UIEightcraftInfo.Create(data);
            SemifinalManager.GetInstance().RefreshRankAndSurplusMatchCount(data);
        }
        else if (ret == YMRetCode.semi_final_not_candidate)
        {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_" + (ret).ToString()));
            ButtonVote();
        }
        else if (ret > 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (ret).ToString()));
        }
    }
    //投票界面
    void ButtonVote() {
        UIEightcraftSupport.Create();
    }
    void OldActivity() {
        UIActivityList.Create();
        // The activity list replaces this screen, which is then destroyed.
        Destroy(this.gameObject);
    }
    void ButtonRank() {
        UIEightcraftRank.Create();
    }
}
