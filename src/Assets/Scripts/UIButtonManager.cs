/*
 * A lazily created singleton that only stores one VoidDelegate, FinishUI, for other code to set
 * and read.
 */
using UnityEngine;

public class UIButtonManager  {
    
    private static UIButtonManager sInstance = null;
    private SystemDelegate.VoidDelegate mFinishDel;

    public static UIButtonManager GetInstance()
    {
        // 如果类的实例不存在则创建，否则直接返回
        if (sInstance == null)
        {
            sInstance = new UIButtonManager();
        }
        
        return sInstance;
    }
    public SystemDelegate.VoidDelegate FinishUI
    {
        get
        {
            return mFinishDel;
        }
        set
        {
            mFinishDel = value;
        }
    }
}
