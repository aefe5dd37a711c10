/*
 * Keeps the string from the an field of the latest net_finish reply. A missing field or the
 * literal text "null" resets it, so GetName then returns null. The listeners exist only after
 * GetInstance first builds the instance.
 */
using UnityEngine;
using SimpleJSON;
using System;

public class FlauntManager
{
    private static FlauntManager sInstance;
    private string actName;

    private FlauntManager()
    {
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("net_finish", OnNetFinish);
        EventNotificationCenter.GetInstance().AddListener<MsgInfo>("on_msg", OnMessage);
    }

    public static FlauntManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new FlauntManager();
        }
        return sInstance;
    }

    private void OnNetFinish(JSONNode data)
    {
        if (data["an"] != null && (string)data["an"] != "null")
        {
            actName = (string)data["an"];
            return;
        }
        actName = null;
    }

    private void OnMessage(MsgInfo info)
    {

    }

    public String GetName()
    {
        return actName;
    }
}
