/*
 * A lazily created singleton that loads loading-screen tips from ConfigManager on first access and
 * returns a random one in the current platform language. A fixed fallback string is returned when
 * no tips are configured.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class LoadingTipManager
{
    public static LoadingTipManager sInstance;
    //tip表
    List<JSONNode> mTipList = new List<JSONNode>();
    public LoadingTipManager()
    {
    
    }
    public static LoadingTipManager GetInstance()
    {
        if (null == sInstance)
        {
            sInstance = new LoadingTipManager();
            sInstance.Init();
        }
        return sInstance;
    }
    public void Init()
    {
        mTipList = ConfigManager.GetInstance().GetLoadingTip();
    }
    public string GetTip()
    {
        if(mTipList.Count == 0)
        {
            return Tip();
        }
        // The integer overload excludes the upper bound, so the index runs from 0 to Count - 1.
        int Random = UnityEngine.Random.Range(0, mTipList.Count);
        // The field key is the language enum name followed by "Tip".
        return (string)mTipList[Random][PlatformMetaData.Instance.language.ToString() + "Tip"];
    }

    private string Tip()
    {
        return "解锁道具可以让你在比赛中更有竞争力哦！";
    }
}
