// Stand-in for the UniWebView web view as the game wraps it (YMUniWebView), written for this project from
// the scripts' calls; not the real library. Nothing is shown: the view keeps its page, margins and state.
using System;
using SimpleJSON;
using UnityEngine;

public class YMUniWebView
{
    Action<JSONNode> mOnMessage;

    public GameObject Host { get; private set; }
    public string Url { get; private set; }
    // The "up", "down" and "left_right" margins, as given.
    public JSONClass Param { get; private set; }
    public bool IsShown { get; private set; }

    // Opens param["url"] in a view over host; onMessage gets the page's messages ({"path": …}).
    public static YMUniWebView Create(GameObject host, JSONClass param, Action<JSONNode> onMessage)
    {
        return new YMUniWebView { Host = host, Param = param, Url = (string)param["url"], mOnMessage = onMessage, IsShown = true };
    }

    public void Destroy() { IsShown = false; }
}
