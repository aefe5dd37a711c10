/*
 * Holds a car's per-match counters and times, and can be copied from another CarStat or converted
 * to and from JSON. Two counters use JSON keys that differ from their field names:
 * collideObstacleCount is stored as collideObstacle, and circleCount as circle.
 */
using SimpleJSON;

public class CarStat {
	public int deadCount;
    public long deadTime;
    public int point;
    public int gold;
    public int collideObstacleCount;
    public int circleCount;
    public long singleCircleTime;
    public long singleCircleLast;

	public CarStat() {
	}

	/// <summary>
	/// Copies each field in turn. All fields are int or long, so the copy shares nothing with the
	/// source.
	/// </summary>
	public CarStat(CarStat stat) {
		this.gold = stat.gold;
        this.point = stat.point;
        this.deadCount = stat.deadCount;
		this.deadTime = stat.deadTime;
		this.collideObstacleCount = stat.collideObstacleCount;
		this.circleCount = stat.circleCount;
		this.singleCircleTime = stat.singleCircleTime;
		this.singleCircleLast = stat.singleCircleLast;
	}

	/// <summary>
	/// Reads the same keys that ToJson writes, converting each one with AsInt or AsLong to match
	/// the field's type.
	/// </summary>
	public CarStat(JSONNode statJson) {
		gold = statJson ["gold"].AsInt;
        point = statJson["point"].AsInt;
		deadCount = statJson ["deadCount"].AsInt;
		deadTime = statJson ["deadTime"].AsLong;
		collideObstacleCount = statJson ["collideObstacle"].AsInt;
		circleCount = statJson ["circle"].AsInt;
		singleCircleTime = statJson ["singleCircleTime"].AsLong;
		singleCircleLast = statJson ["singleCircleLast"].AsLong;
	}

	/// <summary>
	/// Writes each field as a decimal string through SetNodeIfNoEmpty, passing "0" as the last
	/// argument.
	/// </summary>
	public void ToJson(JSONNode json) {
		JsonUtility.SetNodeIfNoEmpty(json, "gold", gold.ToString(), "0");
        JsonUtility.SetNodeIfNoEmpty(json, "point", point.ToString(), "0");
		JsonUtility.SetNodeIfNoEmpty(json, "deadCount", deadCount.ToString(), "0");
		JsonUtility.SetNodeIfNoEmpty(json, "deadTime", deadTime.ToString(), "0");
		JsonUtility.SetNodeIfNoEmpty(json, "collideObstacle", collideObstacleCount.ToString(), "0");
		JsonUtility.SetNodeIfNoEmpty(json, "circle", circleCount.ToString(), "0");
		JsonUtility.SetNodeIfNoEmpty(json, "singleCircleTime", singleCircleTime.ToString(), "0");
		JsonUtility.SetNodeIfNoEmpty(json, "singleCircleLast", singleCircleLast.ToString(), "0");
	}
}
