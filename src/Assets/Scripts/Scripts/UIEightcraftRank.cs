/*
 * Leaderboard popup. It requests "get_semifinals_rank" for the configured final code and fills a
 * self row plus a recycled scroll list of other players. The list stays hidden from Awake until a
 * successful reply sets its row count, template and render callback, and is then shown. A positive
 * error code opens a popup whose two buttons both close the screen.
 */
using System;
using Assets.UI;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIEightcraftRank : MonoBehaviour {

	private GameObject mRanklist;
	private GameObject mRankItem;
    private GameObject mSelfRankItem;
	/// <summary>
	/// Ranked entries sorted by their "rank" field; OnItemRender reads them by list index.
	/// </summary>
	private List<JSONClass> mRankList = new List<JSONClass>();

    void Start () {

	}
	
	void Update () {
	}

	private void Awake()
	{
        // Hidden here, before Init starts the request, so the list is never shown empty.
        Gow.c(this.gameObject).Find("arcList").SetActive(false);
	}

    public static UIEightcraftRank Create()
    {
        GameObject o = UIManager.GetInstance().CreateUI("UI/Eightcraft/EightcraftRank");
        UIEightcraftRank script = o.GetComponent<UIEightcraftRank>();
        script.Init();

        return script;
    }

    private void Init()
    {
        mRankItem = Gow.c(this.gameObject).Find("arc_other_rank_item");
		mRanklist = Gow.c(this.gameObject).Find("rank_content");
        mSelfRankItem = Gow.c(this.gameObject).Find("arc_self_rank_item");
        Gow.c(this.gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
        RequestRank();
    }

    private void RequestRank()
    {
        string path = "get_semifinals_rank";
        JSONNode jsonSend = new JSONClass();
        jsonSend["code"] = new JSONData(ConfigManager.GetInstance().finalCode);
        NetManager.GetInstance().Send(path, jsonSend, GetRankList);
    }
	public void GetRankList(JSONNode data)
	{
		if (data["ret"].AsInt == 0)
		{
            mSelfRankItem.SetActive(true);
            Gow self = Gow.c(mSelfRankItem);
			int rankNum = data["self"]["rank"].AsInt;
            self.Find("num1").SetActive(rankNum == 1);
            self.Find("num2").SetActive(rankNum == 2);
            self.Find("num3").SetActive(rankNum == 3);
            // num1 to num3 cover the top three places. num4 is the label for rank 4 and above and
            // also for unranked players: a rank of 0 or below shows "?" and the no-rank text in
            // place of the score.
            self.Find("num4").SetActive(rankNum >= 4 || rankNum <= 0);

            Image image = self.Find<Image>("car");
            ImageResource.LoadCarSprite(image, data["self"]["carId"].AsInt, true, data["self"]["carMaterial"].AsInt);
			self.Find<Text>("userName").text = GameData.GetInstance().userName;
            Text grade = self.Find<Text>("grade");
            Text notRank = self.Find<Text>("no_rank_text");
            if (rankNum <= 0)
            {
                self.Find<Text>("num4").text = "?";
                notRank.gameObject.SetActive(true);
                grade.gameObject.SetActive(false);
            }
            else
            {
                self.Find<Text>("num4").text = rankNum.ToString();
                notRank.gameObject.SetActive(false);
                grade.gameObject.SetActive(true);
                grade.text = data["self"]["point"];
            }
            JSONArray ranks = data["ranks"].AsArray;
            mRankList.Clear();
            for(int i = 0; i < ranks.Count; i ++)
            {
                mRankList.Add(ranks[i].AsObject);
            }
			// Sorts by ascending "rank", so entries with ranks 3, 1, 2 end up as 1, 2, 3.
			mRankList.Sort(Compare);
            JSONClass selfData = data["self"].AsObject;
            // Replaces the car loaded from the reply with the car and material from local build
            // data, so the self row shows the player's current build.
            ImageResource.LoadCarSprite(image, GameData.GetInstance().jsonBuildData["carId"].AsInt, true, CarManager.GetInstance().GetCarInfo(GameData.GetInstance().jsonBuildData["carId"].AsInt).materialId);

            UIWrapScrollList itemList = Gow.c(this.gameObject).Find("arcList").GetComponent<UIWrapScrollList>();
			itemList.SetChildCount(mRankList.Count, true);
			itemList.SetItem(mRankItem);
			itemList.onItemRender = OnItemRender;
			itemList.gameObject.SetActive(true);
		}
		else if (data["ret"].AsInt > 0)
		{
			UIPopupIf.Create(ConfigManager.GetInstance().GetText("net_" + data["ret"]), ButtonBack, ButtonBack);
		}
	}

	int Compare(JSONClass json1, JSONClass json2)
	{
		if (json1["rank"].AsInt < json2["rank"].AsInt)
		{
			return -1;
		}
		else
		{
			return 1;
		}
	}

	private void OnItemRender(int index, Transform child)
	{
		child.gameObject.SetActive(true);
        // Rows whose index is below this configured count show the "xuanyao" marker; the default
        // of 0 shows it on no row.
        int num = ConfigManager.GetInstance().GetValue("炫耀名次", 0);
		JSONClass data = mRankList[index];
		Gow go = Gow.c(child.gameObject);
		go.Find("xuanyao").SetActive(index < num);
		go.Find<Text>("name").text = data["userName"];
        go.Find("name").SetActive(true);
		// The shown rank comes from the sorted position, not the entry's "rank" field: index 0
		// shows 1 with num1, and index 4 shows 5 under num4.
		int rankNum = index + 1;
		go.Find("num1").SetActive(rankNum == 1);
		go.Find("num2").SetActive(rankNum == 2);
		go.Find("num3").SetActive(rankNum == 3);
		go.Find("num4").SetActive(rankNum >= 4);
		go.Find<Text>("num4").text = (index + 1).ToString();
		go.Find<Text>("grade").text = data["point"];
		go.Find<Text>("grade").text = data["point"];
        ImageResource.LoadCarSprite(go.Find<Image>("car"), data["carId"].AsInt, true, data["carMaterial"].AsInt);
	}
	
	private void ButtonBack()
	{
        Destroy(this.gameObject);
	}
}
