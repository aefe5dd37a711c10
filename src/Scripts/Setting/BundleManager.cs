// The game's own BundleManager, written from its callers: the server's version controls ("verCtrl") that switch features off for a version.
using SimpleJSON;
using UnityEngine;

public class BundleManager
{
    const string VER_CONFIG_CMD = "get_ver_configs";

    //登录后重新取本版本的控制列表
    public static void SendBundle()
    {
        JSONNode data = new JSONClass();
        data["platform"] = BJUtility.GetPlatformID();
        data["version"] = PlatformMetaData.Instance.versionCode;
        // OnBundle handles the answer; the request goes to the gate server and shows no waiting
        // indicator, and its errors are not passed to the global error handling.
        NetCommand cmd = new NetCommand(VER_CONFIG_CMD, data, OnBundle);
        cmd.serverType = NetCommand.sServerGate;
        cmd.isWaitShow = false;
        cmd.errorGlobalHandle = false;
        NetManager.GetInstance().Send(cmd);
    }

    //买车、激活车之后服务器可能改了控制，重新取
    public static void BundleCheck()
    {
        SendBundle();
    }

    //verCtrl: [{"ver":"版本号","ctrl":["noticeBtn",...]}]，没有 ver 的对所有版本有效
    public static bool CheckCtrlBundle(string ctrlName)
    {
        JSONNode ctrlArray = PlatformMetaData.Instance.GetBundleControlArry();
        if (ctrlArray == null)
        {
            // With no list stored yet, no feature counts as switched off.
            return false;
        }
        for (int i = 0; i < ctrlArray.Count; i++)
        {
            JSONNode verCtrl = ctrlArray[i];
            // An entry whose ver is missing applies to every version, and an entry for another
            // version is skipped; with versionCode "1.2",
            // [{"ver":"1.1","ctrl":["noticeBtn"]},{"ctrl":["shopBtn"]}] gives true for "shopBtn"
            // and false for "noticeBtn".
            if (verCtrl["ver"] != null && (string)verCtrl["ver"] != PlatformMetaData.Instance.versionCode)
            {
                continue;
            }
            JSONArray ctrls = verCtrl["ctrl"].AsArray;
            // An entry without a ctrl array switches nothing off.
            for (int j = 0; ctrls != null && j < ctrls.Count; j++)
            {
                if ((string)ctrls[j] == ctrlName)
                {
                    return true;
                }
            }
        }
        return false;
    }

    private static void OnBundle(JSONNode result)
    {
        // A nonzero ret is logged and keeps the previously stored controls unchanged.
        if (result["ret"].AsInt != 0)
        {
            Debug.LogWarning("bundle ret code is " + result["ret"].AsInt);
            return;
        }
        PlatformMetaData.Instance.SetBundle((string)result["verFored"]);
        PlatformMetaData.Instance.SetBundleControlArry(result["verCtrl"]);
    }
}
