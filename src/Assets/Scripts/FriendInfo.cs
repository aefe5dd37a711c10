/*
 * Holds one friend entry from the server's JSON and writes it back in the same shape: ToJson uses
 * the constructor's keys, including "userName" for name, and isBlack and isNew go as 1 or 0 both
 * ways, so an entry read, written and read again keeps its values.
 */
using SimpleJSON;

/// <summary>A friend as get_friends lists it.</summary>
public class FriendInfo {
    public string userId;
    public string name;
    public int state;
    public int glory;
    public string rank;
    public int carId;
    public int carMaterial;
    public JSONNode carLevel;
    public string carName;
    public int girlType;
    public bool isBlack;
    public bool isNew;

    public FriendInfo(JSONNode json) {
        userId = (string)json["userId"];
        name = (string)json["userName"];
        state = json["state"].AsInt;
        glory = json["glory"].AsInt;
        rank = (string)json["rank"];
        carId = json["carId"].AsInt;
        carMaterial = json["carMaterial"].AsInt;
        // Kept as the raw node rather than parsed into numbers, and written back by ToJson as it
        // is.
        carLevel = json["carLevel"];
        carName = (string)json["carName"];
        girlType = json["girlType"].AsInt;
        isBlack = json["isBlack"].AsInt == 1;
        isNew = json["isNew"].AsInt == 1;
    }

    public JSONNode ToJson() {
        JSONClass json = new JSONClass();
        json["userId"] = userId;
        json["userName"] = name;
        json["state"] = new JSONData(state);
        json["glory"] = new JSONData(glory);
        json["rank"] = rank;
        json["carId"] = new JSONData(carId);
        json["carMaterial"] = new JSONData(carMaterial);
        json["carLevel"] = carLevel;
        json["carName"] = carName;
        json["girlType"] = new JSONData(girlType);
        json["isBlack"] = new JSONData(isBlack ? 1 : 0);
        json["isNew"] = new JSONData(isNew ? 1 : 0);
        return json;
    }
}
