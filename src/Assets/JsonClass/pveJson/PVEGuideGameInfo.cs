/*
 * Reads one guide-game entry from JSON: its own robot id, opponent robot ids, battle settings,
 * name and map. When the map field is not a nonzero integer, it is kept as a table of map keys to
 * weights. GetMapId then draws a weighted random map from that table.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PVEGuideGameInfo
{
	private JSONClass mapIds = null;
	public PVEGuideGameInfo(JSONNode json)
	{
		if(json == null){
			return;
		}
		selfRobotId = json["selfRobotId"].AsInt;
		if(json["robotIds"] != null && json["robotIds"] != string.Empty){
			robots = JSONNode.Parse((string)json["robotIds"])as JSONArray;
		}
		if(json["battleConfig"] != null && json["battleConfig"] != string.Empty){
			battleConfig = JSONNode.Parse(JsonUtility.UnEscapeJavascriptString((string)json["battleConfig"])).AsObject;
		}
		guideGameName = (string)json["guideName"];
		mapId = json["mapId"].AsInt;
		// A zero here means the field did not read as a nonzero integer, so it is parsed again as
		// an escaped JSON object of map keys to weights.
		if (mapId == 0) {
			mapIds = JSONNode.Parse (JsonUtility.UnEscapeJavascriptString ((string)json ["mapId"])).AsObject;
		}
	}

	public int selfRobotId
	{
		get;
		private set;
	}

	public JSONNode robots
	{
		get;
		private set;
	}

	public JSONClass battleConfig
	{
		get;
		private set;
	}

	public string guideGameName
	{
		get;
		private set;
	}
	public int mapId
	{
		get;
		private set;
	}

	public int GetMapId(){
		Debug.LogWarning (mapIds);
		if (mapId != 0) {
			return mapId;
		} else {
			//random mapId from mapIds
			JSONClass arr = new JSONClass ();
			int t = 0;
			for (int i = 0; i < mapIds.Count; i++) {
				arr [mapIds.GetKey (i)] = new JSONData (mapIds [mapIds.GetKey (i)].AsInt + t);
				t += mapIds [mapIds.GetKey (i)].AsInt;
			}
			// The draw goes through the bounds in order. With the bounds above, r=1 picks map 3,
			// r=3 picks map 5, and a draw not below any bound falls back to the last key.
			int r = Tools.GetRandomNum (1, t);
			for (int i = 0; i < arr.Count; i++) {
				if (r < arr [arr.GetKey (i)].AsInt) {
					return int.Parse (arr.GetKey (i));
				}
			}
			return int.Parse (arr.GetKey (arr.Count-1));
		}
	}
}
