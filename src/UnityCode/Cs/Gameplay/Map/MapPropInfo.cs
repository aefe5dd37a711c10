/*
 * Holds one map prop read from JSON: its id, its type, the prop config looked up by type, a
 * position, and who occupied it and when. Occupy overwrites both the owner and the time. GetPos
 * swaps axes, so the stored y becomes the Vector3 z and the stored z becomes the Vector3 y.
 */
using UnityEngine;
using SimpleJSON;

public class MapPropInfo
{
	protected int mId;
	protected int mTypeId;
	protected JSONNode mPropConfig;
	protected float mX;
	protected float mY;
	protected float mZ;
	protected string mOccupy;
	protected long mOccupyTime;

	public MapPropInfo(JSONNode jsonMap)
	{
		mId = jsonMap["id"].AsInt;
		mTypeId = jsonMap["type"].AsInt;
		mPropConfig = ConfigManager.GetInstance().GetPropConfig(mTypeId);

		mX = jsonMap["x"].AsFloat;
		mY = jsonMap["y"].AsFloat;
		mZ = jsonMap["z"].AsFloat;
	}


	public void Occupy(string occupyPlayer,long occupyTime)
	{
		mOccupy = occupyPlayer;
		mOccupyTime = occupyTime;
	}

	public int GetId()
	{
		return mId;
	}

	public int GetTypeId()
	{
		return mTypeId;
	}

	public JSONNode GetPropConfig()
	{
		return mPropConfig;
	}

	public Vector3 GetPos()
	{
		return new Vector3(mX, mZ, mY);
	}

	public float GetX()
	{
		return mX;
	}

	public float GetY()
	{
		return mY;
	}

	public float GetZ()
	{
		return mZ;
	}

	public string GetOccupy()
	{
		return mOccupy;
	}

	public long GetOccupyTime()
	{
		return mOccupyTime;
	}
	
}
