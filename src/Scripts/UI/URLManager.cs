/*
 * Opens a chain of screens from a JSON list of ids. Awake registers the singleton. OpenUI starts a
 * coroutine that creates the screens in list order. For each one it calls CloseAnim, then waits
 * until isFinishAnim is set and one more frame before moving to the next. An id that creates no
 * screen is skipped after one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;
using System.IO;

public class URLManager : MonoBehaviour {
    static URLManager sInstance;
    
    public static URLManager GetInstance()
    {
        return sInstance;
    }

    void Awake()
    {
        sInstance = this;
    }

    public void OpenUI(JSONNode urls, JSONNode param)
    {   
        StartCoroutine(OpenUIImpl(urls, param));
    }
    
    public IEnumerator OpenUIImpl(JSONNode urls, JSONNode param)
    {
        Debug.LogWarning(urls);
        JSONArray urlArray = urls.AsArray;
        for (int i = 0; i < urlArray.Count; i++)
        {
            JSONNode urlJson = urlArray[i];
            // The JSON node reaches CreateUIStep's string parameter through SimpleJSON's implicit
            // conversion.
            UIComponent ui = CreateUIStep(urlJson, param);
            if (ui == null)
            {
                // In a Unity coroutine, yielding a plain value waits one frame.
                yield return 1;
                continue;
            }
            ui.CloseAnim();
            do {
                yield return 1;
            } while(!ui.isFinishAnim);
            yield return 1;

            continue;

        }
    }
    
    
    private UIComponent CreateUIStep(string id, JSONNode param)
    {
        if(id == "ActivityList") {
            return UIActivityList.Create().GetComponent<UIComponent>();
        } else if(id == "Competition") {
            return UICompetition.Create().GetComponent<UIComponent>();
        } else if(id == "EightcraftMain"){
            return UIEightcraftMain.Create().GetComponent<UIComponent>();
        }
        // These parameters are read only for the ids below; a missing key reads as 0 through
        // AsInt.
        int actId = param["actId"].AsInt;
        GameType gameType = (GameType)param["gameType"].AsInt;
        int map = param["map"].AsInt;
        switch(id) {
        case "ActivityInfo": return UIActivityInfo.Create(actId).GetComponent<UIComponent>();
        case "MapChoose": return UIMapChoose.Create(gameType).GetComponent<UIComponent>();
        case "GameReady" : return UIBuildChoose.Create(map, gameType, actId).GetComponent<UIComponent>();
        case "GameBuilding" : return UISoloBuilding.Create(map, gameType, actId).GetComponent<UIComponent>();
        }
        return null;
    }


}
