/*
 * Extends AttributeProp with a car type and level. It is built either from per-player car JSON
 * plus a separate stat JSON, or from a single CarConfig whose JSON supplies both.
 */
using SimpleJSON;

public class CarProp : AttributeProp {
    private int mType;
    private JSONNode mCarJson;

    public CarProp(JSONNode carJson, JSONNode carPropJson) : base(carPropJson) {
        mCarJson = carJson;
        // The type is looked up by carId in config, not read from the car JSON.
        mType = ConfigManager.GetInstance().GetCarTypeById(mCarJson["carId"].AsInt);
    }

    /// <summary>
    /// Builds a small carType/carLevel object from the config's type and level fields, so
    /// GetCarLevel and GetCarJson read the same keys for both constructors.
    /// </summary>
    public CarProp(CarConfig carConfig) : base(carConfig.GetCarJson()) {
        mCarJson = new JSONClass();
        mCarJson["carType"] = mPropJson["type"];
        mCarJson["carLevel"] = mPropJson["level"];
        mType = mCarJson["carType"].AsInt;
    }

    public int GetCarType() {
        return mType;
    }

    public JSONNode GetCarLevel() {
        return mCarJson["carLevel"];
    }

    public JSONNode GetCarJson() {
        return mCarJson;
    }

    public string ToString() {
        return "Type=" + GetCarType() + "; hp=" + GetHp() + "; midSpeed=" + GetMidSpeed() + "; addSpeed= " + GetAddSpeed() + "; gold=" + GetGold() + "; Energy=" + GetEnergy() + "; ReEnergy=" + GetReEnergy() + ";";
    }
}
