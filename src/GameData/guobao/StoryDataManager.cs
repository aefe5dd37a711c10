/*
 * Keeps, per story id, the list of award ids read from award data, keyed by the id as a string.
 * Bulid and Refresh parse the same shape: an object that maps numeric ids to objects with an award
 * array. Refresh clears the map first and does nothing on null input. GetNoHaveReceiveList returns
 * the stored list, or null for an unknown id.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class StoryDataManager : MonoBehaviour {

	public static StoryDataManager sInstance;
	Dictionary<string,List<int>> mNoHaveReceive = new Dictionary<string, List<int>>();

	public static StoryDataManager GetInstance()
	{
		return sInstance;
	}

	public StoryDataManager()
	{

	}

	public StoryDataManager Bulid(JSONNode data)
	{
		if(data!=null){
			JSONClass jsonClass = data.AsObject;
			for (int i=0;i<jsonClass.Count;i++)
			{
				List<int> _list = new List<int>();
				// Keys must be integer text; int.Parse throws otherwise.
				int key = int.Parse(jsonClass.GetKey(i));
				JSONNode award = jsonClass[i]["award"];
				foreach(JSONNode node in award.AsArray){
					int newAward = node.AsInt;
					_list.Add(newAward);
				}
				if(_list != null){
					mNoHaveReceive.Add(key.ToString(),_list);
				}
			}
		}
		return sInstance;
	}

	public List<int> GetNoHaveReceiveList(int key)
	{
		if(mNoHaveReceive.ContainsKey(key.ToString())){
			return mNoHaveReceive[key.ToString()];
		}
		return null;
	}

	public void Refresh(JSONNode data)
	{
		if(data!=null){
			mNoHaveReceive.Clear();
			JSONClass jsonClass = data.AsObject;
			for (int i=0;i<jsonClass.Count;i++)
			{
				List<int> _list = new List<int>();
				int key = int.Parse(jsonClass.GetKey(i));
				JSONNode award = jsonClass[i]["award"];
				foreach(JSONNode node in award.AsArray){
					int newAward = node.AsInt;
					_list.Add(newAward);
				}
				if(_list != null){
					mNoHaveReceive.Add(key.ToString(),_list);
				}
			}
		}
	}
}
