/*
 * Shows the 2v2 loading screen once a room is ready, listing both teams with a progress bar per
 * player. Create builds it from the connect result. Init sets the map name and terrain markers,
 * then RefreshItemInfo places every player, the local one included, into a slot. The car frame is
 * hidden while this screen exists and shown again when it is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITeamLoading : MonoBehaviour {

    int mMap;
    bool mIsLoadOver;

    List<UITeamLoadingItem> mTeamsOne;

    List<UITeamLoadingItem> mTeamsTwo;


    Text mMapmNameTex;


    public static UITeamLoading Create(SimpleJSON.JSONNode json,int map = 0)
    {
        GameObject gameobj = UIManager.GetInstance().CreateUI("UI/UITeamBuild/UITeamBuildingload2v2");
        UITeamLoading ui = gameobj.GetComponent<UITeamLoading>();
        ui.Init(json, map);
        return ui;
    }

    void Init(SimpleJSON.JSONNode json, int map)
    {
        // The map id comes from the argument, not from the JSON.
        mMap = map;
        mMapmNameTex = Gow.c(gameObject).Find<Text>("name");
        mMapmNameTex.text = (string)ConfigManager.GetInstance().GetMapInfo(mMap)[PlatformMetaData.Instance.language + "MapName"];

        mIsLoadOver = false;

        mTeamsOne = new List<UITeamLoadingItem>();
        mTeamsTwo = new List<UITeamLoadingItem>();

        mTeamsOne.AddRange(Gow.c(gameObject).Find("team_1").transform.GetComponentsInChildren<UITeamLoadingItem>());
        mTeamsTwo.AddRange(Gow.c(gameObject).Find("team_2").transform.GetComponentsInChildren<UITeamLoadingItem>());

        Gow.c(gameObject).Find("snow").SetActive(GetConfigMap("snow") == 1);
        Gow.c(gameObject).Find("desert").SetActive(GetConfigMap("desert") == 1);
        Gow.c(gameObject).Find("bog").SetActive(GetConfigMap("bog") == 1);
        Gow.c(gameObject).Find("wind").SetActive(GetConfigMap("wind") == 1);

		Gow.c(gameObject).Find<Text>("mathingWord").text = ConfigManager.GetInstance().GetText("math_now");

        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("vsWord"));

        RefreshItemInfo(json);
    }

    /// <summary>
    /// The local player and everyone sharing their groupId fill team one from slot 0 with isRight
    /// false; all others fill team two from slot 0 with isRight true. For example, A (self, group
    /// 1), B (group 2) and C (group 1) give team one A and C, and team two B.
    /// </summary>
    void RefreshItemInfo(SimpleJSON.JSONNode result)
    {
        SimpleJSON.JSONArray rank = result["players"].AsArray;
        int myTeamId = 0;
        int otherTeamId = 0;
        // Stays 0 if the local user is missing from the list.
        int myGroupId = 0;

        for (int i = 0; i < rank.Count; i++)
        {
            SimpleJSON.JSONNode item = rank[i];

            if (item["userId"].Value == GameData.GetInstance().userId)
            {
                myGroupId = item["groupId"].AsInt;
                break;
            }
        }

        for (int i = 0; i < rank.Count; i++)
        {
            SimpleJSON.JSONNode item = rank[i];

            if (item["userId"].Value == GameData.GetInstance().userId)
            {
                mTeamsOne[myTeamId].Init(item, false);
                myTeamId++;
            }
            else if (item["groupId"].AsInt == myGroupId)
            {
                mTeamsOne[myTeamId].Init(item, false);
                myTeamId++;
            }
            else
            {
                mTeamsTwo[otherTeamId].Init(item,true);
                otherTeamId++;
            }
        }
    }

    void Awake()
    {
        CarFrame.GetInstance().Show(false);
    }

    void OnDestroy()
    {
        CarFrame.GetInstance().Show(true);
    }

   
    void OnLoadingOver(SimpleJSON.JSONNode data)
    {
        if (!mIsLoadOver)
        {
            Destroy(gameObject);

            mIsLoadOver = true;

            return;
        }

        foreach (UITeamLoadingItem item in mTeamsOne)
        {
            item.LoadingOver();
        }

        foreach (UITeamLoadingItem item in mTeamsTwo)
        {
            item.LoadingOver();
        }
    }

    /// <summary>
    /// Reads one integer field of the map's config. A terrain marker shows only when that field
    /// equals 1.
    /// </summary>
    int GetConfigMap(string terrain)
    {
        return ConfigManager.GetInstance().GetMapInfo(mMap)[terrain].AsInt;
    }

}
