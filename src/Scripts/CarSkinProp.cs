/*
 * Reads one skin's config entry. Its stat getters come from AttributeProp, so CarBattleAttribute
 * can add them to the base car stats. The id, carId, material and cost getters re-read the stored
 * JSON on each call.
 */
using SimpleJSON;

public class CarSkinProp : AttributeProp {
    private int mId;
    private int mCarId;
    private int mMaterialId;
    private string mName;
    private JSONNode mCost;
    private JSONNode mSkinJson;

    public CarSkinProp(JSONNode skinJson) : base(skinJson) {
        mSkinJson = skinJson;
        mCarId = skinJson["carId"].AsInt;
        mMaterialId = skinJson["carMaterial"].AsInt;
        mName = (string)skinJson["name"];
        mCost = skinJson["unlock_cost"];
    }

    public int GetId() {
        return mSkinJson["id"].AsInt;
    }

    public int GetCarId() {
        return mSkinJson["carId"].AsInt;
    }

    public int GetMaterailId() {
        return mSkinJson["carMaterial"].AsInt;
    }

    /// <summary>
    /// The key is the language prefix followed by Name; for example, language en reads enName.
    /// </summary>
    public string GetName(string language) {
        return (string)mSkinJson[language + "Name"];
    }

    public JSONNode GetCost() {
        return mSkinJson["unlock_cost"];
    }
}
