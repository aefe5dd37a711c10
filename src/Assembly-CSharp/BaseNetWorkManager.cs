/*
 * Base class for network managers. It holds replay and offline flags, a locally advanced tick and
 * delay readings, and supplies default no-op or constant behaviour that subclasses override.
 */
using UnityEngine;
using SimpleJSON;
using System;

public class BaseNetWorkManager : MonoBehaviour
{
    public bool isNoNetSingle;
    public bool isReplay;
    protected long mCurTick;
    protected long mDelay;
    protected long mWeightDelay ;

    public virtual void SendMessage(string cmd, JSONNode msgBody)
    {

    }

	/// <summary>
	/// Stamps the command name into the body and adds the local user id only when the body has none
	/// and a user id is known. The same node is modified and returned.
	/// </summary>
	protected JSONNode WrapSend(string cmd, JSONNode msgBody)
	{
		msgBody["cmd"] = new JSONData(cmd);
        if (msgBody["userId"] == null && !string.IsNullOrEmpty(GameData.GetInstance().userId))
        {
            msgBody["userId"] = GameData.GetInstance().userId;
        }
		return msgBody;
	}


	public long GetRealTick()
	{
		// File time counts 100-nanosecond intervals since 1601. Subtracting the 1970 epoch's file
		// time and dividing by 10000 gives milliseconds since the Unix epoch.
		long curTime = DateTime.UtcNow.ToFileTimeUtc();

		DateTime dt	= new DateTime(1970, 1, 1, 0, 0, 0);
		long zeroTime = curTime - dt.ToFileTimeUtc();
		return zeroTime / 10000;
	}

    public virtual bool IsConnect()
    {
        return true;
    }

    public virtual long GetCurTick()
    {
        return mCurTick;
    }

    /// <summary>
    /// mCurTick moves only by deltas supplied by callers, unlike GetRealTick, which reads the
    /// clock.
    /// </summary>
    public void UpdateTick(long deltaTick)
    {
        mCurTick += deltaTick;
    }

    public long GetDelayTime()
    {
        return mDelay;
    }

    public long GetWeightDelayTime()
    {
        return mWeightDelay;
    }

    public virtual void DisConnect()
    {
    }

    public virtual void TestReconnect()
    {
    }
}
