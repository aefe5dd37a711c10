/*
 * Pairs a car's JSON with its cost JSON. GetCostInfo returns the cost entry keyed by the given
 * CarPropType member's name, and GerLevel reads carLevel from the car JSON.
 */
using SimpleJSON;

public class CarCostProp {
    private JSONNode mCostJson;
    private JSONNode mCarJson;

    public CarCostProp(JSONNode carJson, JSONNode carCostJson) {
        mCostJson = carCostJson;
        mCarJson = carJson;
    }

    public JSONNode GetCarJson() {
        return mCarJson;
    }

    public JSONNode GerLevel() {
        return mCarJson["carLevel"];
    }

    public JSONNode GetCostInfo(CarPropType carPropType) {
        string propStr = System.Enum.GetName(typeof(CarPropType), carPropType);
        return mCostJson[propStr];
    }
}
