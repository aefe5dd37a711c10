/*
 * Plays the random rule and map reveal after a face-to-face room is formed, then polls the server
 * until the match starts. InitUI fills the spinning column with random rule names and puts the
 * real rule and map from the data in the final slots. It then starts a coroutine that triggers the
 * animators over about eleven seconds. After that the coroutine hands SendFTFPolling to an
 * InGameLinker, and each reply either starts the connection with the server address it carries or
 * waits a second and polls again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;

public class UIFaceToFaceRandom : MonoBehaviour {


    int mWaitTime;
    List<Image> mGameTypes = new List<Image>();
    List<Image> mMaps = new List<Image>();
    int mFTFId;
    InGameLinker mGameLinker;
    GameObject mMapObj;
    GameObject mModelObj;

    public static UIFaceToFaceRandom Create(JSONNode data)
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIFaceToFace/UIModelRandom");
        UIFaceToFaceRandom FriendRandom = go.GetComponent<UIFaceToFaceRandom>();
        FriendRandom.InitUI(data);
        return FriendRandom;

    }

    void InitUI(JSONNode data)
    {
        mWaitTime = 0;
        mMapObj = Gow.c(gameObject).Find("MapRandom");
        mModelObj = Gow.c(gameObject).Find("ModelRandom");
        // Each Image under Ramdom1 is one entry in a spinning column.
        mMaps.AddRange(Gow.c(mMapObj).Find("Ramdom1").transform.GetComponentsInChildren<Image>());
        mGameTypes.AddRange(Gow.c(mModelObj).Find("Ramdom1").transform.GetComponentsInChildren<Image>());
        InitMap(data["map"].AsInt);
        InitFTFRuleType(data["ftfRuleType"].AsInt);
        mFTFId = data["ftfId"].AsInt;
        StartCoroutine(WaiteTimeChange(data));
    }

    void AniControl(GameObject obj)
    {
        var anim = obj.gameObject.GetComponent<Animator>();
        anim.SetBool("isRun", true);
    }

    void InitMap(int mapId)
    {
        // random0 gets a fixed background and random2 the image named in the map's config entry.
        Image image_0 = Gow.c(mMapObj).Find<Image>("random0");
        image_0.overrideSprite = ImageResource.LoadImgMap("img_mapbg5");
        JSONNode info = ConfigManager.GetInstance().GetMapInfo(mapId);
        Image image_1 = Gow.c(mMapObj).Find<Image>("random2");
        image_1.overrideSprite = ImageResource.LoadImgMap((string)info["image"]);
    }

    void InitFTFRuleType(int ftfRuleTypeId)
    {
        FTFRuleType ftfRuleType;

        for (int i = 0; i < mGameTypes.Count; i++)
        {
            // Unity's integer Random.Range excludes its maximum, so with N rule names the labels
            // are drawn from values 0 to N-2.
            int length = System.Enum.GetNames(typeof(FTFRuleType)).Length - 1;
            ftfRuleType = (FTFRuleType)Random.Range(0, length);
            Gow.c(mGameTypes[i].gameObject).Find<Text>("text").text = ConfigManager.GetInstance().GetText("FTFRuleType_" + ftfRuleType);
        }
        ftfRuleType = (FTFRuleType)ftfRuleTypeId;

        GameObject go_0 = Gow.c(mModelObj).Find("random0");
        // random0 is the placeholder before the spin and random2 the slot holding the real rule.
        Gow.c(go_0).Find<Text>("text").text= ConfigManager.GetInstance().GetText("? ? ?");
        GameObject go_1 = Gow.c(mModelObj).Find("random2");
        Gow.c(go_1).Find<Text>("text").text = ConfigManager.GetInstance().GetText("FTFRuleType_" + ftfRuleType);
    }


    IEnumerator WaiteTimeChange(JSONNode data)
    {
        // Runs eleven one-second ticks: the rule animator is set from the second tick and the map
        // animator from the sixth, with isRun set again on each later tick.
        while (mWaitTime < 11)
        {
            if (mWaitTime > 0)
            {
                AniControl(mModelObj);
            }
            if (mWaitTime > 4)
            {
                AniControl(mMapObj);
            }
            mWaitTime++;
            yield return new WaitForSeconds(1.0f);
        }
        mGameLinker = InGameLinker.CreateGame(UIManager.GetInstance().gameObject);
        mGameLinker.CheckDelay(SendFTFPolling, delegate ()
        {
            Destroy(gameObject);
        });

    }

    public void SendFTFPolling()
    {
        string command = "face_room_polling";
        JSONNode data = new JSONClass();
        // The room id stored in InitUI identifies which room is polled.
        data["ftfId"] = new JSONData(mFTFId);
        NetManager.GetInstance().Send(command, data, json =>
        {
            StartCoroutine(PollingSendPolling(json));
        });
    }

    //轮循回调
    IEnumerator PollingSendPolling(JSONNode result)
    {
        // roomState 2 means the match is ready; the reply's server ip and port are stored before
        // connecting.
        if (result["roomState"].AsInt == 2)	//匹配成功
        {
            PVPNetWorkManager.GetInstance().url = result["server"]["ip"].Value;
            PVPNetWorkManager.GetInstance().port = result["server"]["port"].AsInt;
            //gonamedel为UI的创建函数
            mGameLinker.StartConnect(result,
                json => { return UISoloLoading.Create(json,0).gameObject; },
                json =>
                {
                    // Stops any pending poll coroutine before the screen is destroyed.
                    StopAllCoroutines();
                    Destroy(gameObject);
                }, null);
            yield break;
        }
        yield return new WaitForSeconds(1.0f);
        // Any other state repeats the request after one second, with no limit on attempts.
        SendFTFPolling();		//继续轮询
    }
}
