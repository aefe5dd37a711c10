using UnityEngine;
using System;

#if UNITY_IPHONE
using System.Runtime.InteropServices;
#endif
using SimpleJSON;

public class PlatformUtility  {
    public PlatformUtility() {
	}

    public static string GetDeviceId() {
        return GetIMeiForAndroid();
    }

    /// <summary>
    /// 获取当前移动设备的IMei号
    /// </summary>
    /// <returns></returns>
    private static string GetIMeiForAndroid() {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        if (activity == null) {
            return null;
        }
        AndroidJavaObject jo = activity.Call<AndroidJavaObject>("getSystemService", "phone");
        string deviceId = jo.Call<string>("getDeviceId");
        return deviceId;
    }

    /// <summary>
    /// 生成一个GUID
    /// GUID是一个128位长的整数(16字节),以16进制表示为32位字符
    /// </summary>
    /// <returns></returns>
    public static string GenerateGUID()
	{
        return Guid.NewGuid().ToString().Replace("-",string.Empty);
	}
}
