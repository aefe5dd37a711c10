/*
 * Wraps one JSON object of car stats and reads numeric fields from it by key. Every typed getter
 * funnels through GetCarProp, which turns a CarPropType member into its name and uses that name as
 * the key.
 */
using SimpleJSON;

public class AttributeProp {
    protected JSONNode mPropJson;

    public AttributeProp(JSONNode propJson) {
        mPropJson = propJson;
    }

    public JSONNode GetJson() {
        return mPropJson;
    }

    public int GetHp() {
        // The cast truncates toward zero, so a stored 12.9 gives 12.
        return (int)GetCarProp(CarPropType.hp);
    }

    public int GetSp() {
        return (int)GetCarProp(CarPropType.sp);
    }

    public float GetInitSpeed() {
        return GetCarProp(CarPropType.init_v);
    }

    public float GetMidSpeed() {
        return GetCarProp(CarPropType.v);
    }

    public float GetMaxSpeed() {
        return GetCarProp(CarPropType.max_v);
    }

    public float GetAddSpeed() {
        return GetCarProp(CarPropType.a);
    }

    public float GetGold() {
        return GetCarProp(CarPropType.g);
    }

    public float GetEnergy() {
        // Reads the same sp field as GetSp but keeps the fraction.
        return GetCarProp(CarPropType.sp);
    }

    public float GetReEnergy() {
        return GetCarProp(CarPropType.re_sp);
    }

    /// <summary>
    /// Renaming a CarPropType member changes the JSON key read here.
    /// </summary>
    public float GetCarProp(CarPropType carPropType) {
        string propStr = System.Enum.GetName(typeof(CarPropType), carPropType);
        return mPropJson[propStr].AsFloat;
    }

    public float GetCarProp(string carPropStr) {
        return mPropJson[carPropStr].AsFloat;
    }
}
