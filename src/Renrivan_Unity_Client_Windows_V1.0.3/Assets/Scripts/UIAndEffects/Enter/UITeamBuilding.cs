/*
 * Shows the 2v2 team waiting screen and drives matchmaking until the server reports a ready room,
 * then hands off to the loading screen. Create builds the UI, and Init fills in the map name,
 * terrain markers and known teammates before asking an InGameLinker to check delay. The team
 * leader first sends group_match and starts polling only after it succeeds; every other member
 * polls at once. Polling repeats every two seconds until roomState is 2. At that point the
 * opponents are filled in, the PVP server address is stored, and the linker connects and creates
 * UITeamLoading.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UITeamBuilding : MonoBehaviour {

    Button mCancleBtn;
    int mMap;
    Text mMapmNameTex;
    string mGameId;
	int mLeaderId;

	private const string sPrePvpPath = "InGame/PVPGame";

    /// <summary>
    /// Slots under "team_1". This class fills own-team players from slot 1 onward and never writes
    /// slot 0.
    /// </summary>
    List<UITeamBuildingItem> mTeammateItemOne;

    /// <summary>
    /// Slots under "team_2" for the opposing group, filled from slot 0 once the room is ready.
    /// </summary>
    List<UITeamBuildingItem> mTeammateItemTwo;

	InGameLinker mGameLinker;

	public static UITeamBuilding Create(SimpleJSON.JSONNode json, int map = 1)
	{
		GameObject gameobj = UIManager.GetInstance().CreateUI("UI/UITeamBuild/UITeamBuilding2v2");
		gameobj.SetActive(true);

		UITeamBuilding ui = gameobj.GetComponent<UITeamBuilding>();

		ui.Init(json, map);

		return ui;
	}

	void Init(SimpleJSON.JSONNode json, int map)
	{
		mTeammateItemOne = new List<UITeamBuildingItem>();
		mTeammateItemTwo = new List<UITeamBuildingItem>();

		mMap = json ["mapId"].AsInt;
        mMapmNameTex = Gow.c(gameObject).Find<Text>("name");
        mMapmNameTex.text = (string)ConfigManager.GetInstance().GetMapInfo(mMap)[PlatformMetaData.Instance.language + "MapName"];
        mLeaderId = json["leaderId"].AsInt;
        mCancleBtn = Gow.c(gameObject).Find<Button>("Button_Build");
        mCancleBtn.onClick.AddListener(CanCle);

        mTeammateItemOne.AddRange(Gow.c(gameObject).Find("team_1").transform.GetComponentsInChildren<UITeamBuildingItem>());
        mTeammateItemTwo.AddRange(Gow.c(gameObject).Find("team_2").transform.GetComponentsInChildren<UITeamBuildingItem>());
        // A terrain marker is shown only when the map's config holds exactly 1 for that key.
        Gow.c(gameObject).Find("snow").SetActive(GetConfigMap("snow") == 1);
        Gow.c(gameObject).Find("desert").SetActive(GetConfigMap("desert") == 1);
        Gow.c(gameObject).Find("bog").SetActive(GetConfigMap("bog") == 1);
        Gow.c(gameObject).Find("wind").SetActive(GetConfigMap("wind") == 1);

        InitItem(json);

        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("vsWord"));
		Gow.c(gameObject).Find<Text>("mathingWord").text = ConfigManager.GetInstance().GetText("math_now");
		Gow.c(gameObject).Find<Text> ("mathingName1").text = ConfigManager.GetInstance ().GetText ("math_player");
		Gow.c(gameObject).Find<Text> ("mathingName2").text = ConfigManager.GetInstance ().GetText ("math_player");
		Gow.c(gameObject).Find<Text> ("mathingName3").text = ConfigManager.GetInstance ().GetText ("math_player");

		mGameLinker = InGameLinker.CreateGame (UIManager.GetInstance ().gameObject);

		// StartMatch runs once the delay check passes. The failure callback destroys this screen,
		// so matchmaking does not start.
		mGameLinker.CheckDelay (StartMatch, () => {
			Destroy(gameObject);
		});
    }

	void StartMatch(){
		// userId is kept as a string, so it is parsed here to compare it with the numeric
		// leaderId.
		if (mLeaderId == int.Parse (GameData.GetInstance ().userId)) {
			SendTeamMatch ();
		} else {
			SendPolling ();
		}
	}

    void CanCle()
    {
        
    }

    void GetTeam(Transform team, JSONNode data)
    {
        Image iconImage = Gow.c(team.gameObject).Find<Image>("icon");
        Text nameText = Gow.c(team.gameObject).Find<Text>("name");
        Image skillIcon = Gow.c(team.gameObject).Find<Image>("skillicon");

        nameText.text = data["userName"];
		ImageResource.LoadCarSprite(iconImage, data["carId"].AsInt, true, data["carMaterial"].AsInt);
        skillIcon.sprite = ImageResource.LoadSkillSprite(data["skillId"].AsInt);
    }

    void SendTeamMatch()
    {
        JSONNode jsonNode = new JSONClass();

        jsonNode["map"] = new JSONData(mMap);

        long mt = SessionManager.GetInstance().GetMsgTime();

        jsonNode["mt"] = new JSONData(mt);

        string t = "group_match";

        NetManager.GetInstance().Send(t, jsonNode, ReadTeamMsg);
    }

    void ReadTeamMsg(SimpleJSON.JSONNode netJson)
    {
        int ret = netJson["ret"].AsInt;

		// On failure the error text comes from "net_" plus the code, e.g. 1104 looks up
		// "net_1104", and the screen closes.
		if (ret == (int)retCode.Success) {
			SendPolling();
		} else {
			ErrorTip (ret);
			Destroy (gameObject);
		}
    }

    void SendPolling()
    {
        JSONNode pollingSendNode = new JSONClass();

        string t = "ingame_polling";

        long mt = SessionManager.GetInstance().GetMsgTime();
        pollingSendNode["mt"] = new JSONData(mt);

        // Each reply starts a new coroutine, so polling runs as a chain of one request and one
        // coroutine per round.
        NetManager.GetInstance().Send(t, pollingSendNode, json => StartCoroutine(PollingSendPolling(json)));
    }

    IEnumerator PollingSendPolling(JSONNode result)
    {
        if (result["roomState"].AsInt == 2)
        {
            mCancleBtn.enabled = false;
            RefreshItemInfo(result);

            // The room's server address and port are stored on PVPNetWorkManager before the linker
            // connects.
            PVPNetWorkManager.GetInstance().url = result["server"]["ip"].Value;
            PVPNetWorkManager.GetInstance().port = result["server"]["port"].AsInt;

			// The first callback builds the loading screen from the connect result. The second
			// stops polling and closes this screen.
			mGameLinker.StartConnect (result, json => {
				return UITeamLoading.Create (json, mMap).gameObject;
			}, json => {
                StopAllCoroutines();
                Destroy(gameObject);
			}, null);

            yield break;
        }

        // Any other roomState waits two seconds and then sends the next poll.
        yield return new WaitForSeconds(2);

        SendPolling();
    }

    /// <summary>
    /// Fills own-team slots from the initial player list and skips the local player. For example,
    /// with players A (self) and B, B goes into slot 1.
    /// </summary>
    void InitItem(JSONNode result)
    {
        JSONArray rank = result["players"].AsArray;
        int myTeamId = 1;

        for (int i = 0; i < rank.Count; i++)
        {
            JSONNode item = rank[i];

            if (item["userId"].Value == GameData.GetInstance().userId)
            {
                continue;
            }

            mTeammateItemOne[myTeamId].Init(item, false);
            myTeamId++;
        }
    }

    void RefreshItemInfo(JSONNode result)
    {
        JSONArray rank = result["players"].AsArray;
        int myTeamId = 1;
        int otherTeamId = 0;
        // Stays 0 if the local user is not in the list, in which case players are split by whether
        // their groupId is 0.
        int myGroupId = 0;

        for (int i = 0; i < rank.Count; i++)
        {
            JSONNode item = rank[i];

            if (item["userId"].Value == GameData.GetInstance().userId)
            {
                myGroupId = item["groupId"].AsInt;
                break;
            }
        }

        for (int i = 0; i < rank.Count; i++)
        {
            JSONNode item = rank[i];

            if (item["userId"].Value == GameData.GetInstance().userId)
            {
                continue;
            }

            // Same-group players fill team one from slot 1 with isRight false. All others fill
            // team two from slot 0 with the default isRight.
            if (item["groupId"].AsInt == myGroupId)
            {
                mTeammateItemOne[myTeamId].Init(item, false);
                myTeamId++;
            }
            else
            {
                mTeammateItemTwo[otherTeamId].Init(item);
                otherTeamId++;
            }
        }
    }

	void ErrorTip(int ret){
		string translateKey = "net_" + ret.ToString ();

		UIPopupWarn.Create (ConfigManager.GetInstance().GetText(translateKey), null, null);
	}

    int GetConfigMap(string terrain)
    {
        return ConfigManager.GetInstance().GetMapInfo(mMap)[terrain].AsInt;
    }

}
