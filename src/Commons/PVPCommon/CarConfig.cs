/*
 * Wraps one car's JSON configuration, caching its type and level and reading every other property
 * from the JSON on demand. Named getters read the key that matches a CarPropType member name, as a
 * float, and the id combines type and level.
 */
using UnityEngine;
using SimpleJSON;

public class CarConfig {
    int mType;
    int mLevel;

    JSONNode mJson;

    public CarConfig(JSONNode json) {
        mJson = json;
        mType = json["type"].AsInt;
        mLevel = json["level"].AsInt;
    }

    /// <summary>
    /// Example: type 3 and level 7 give 307; levels of 100 or more would overlap the next type's
    /// ids.
    /// </summary>
    public static int CARID(int carType, int level) {
        return carType * 100 + level;
    }

    public int GetId() {
        return CARID(mType, mLevel);
    }

    public int GetCarType() {
        return mType;
    }

    public JSONNode GetCarJson() {
        return mJson;
    }

    public int GetLevel() {
        return mLevel;
    }

    public int GetHp() {
        return (int)GetCarProp(CarPropType.hp);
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
        return GetCarProp(CarPropType.sp);
    }

    public float GetReEnergy() {
        return GetCarProp(CarPropType.re_sp);
    }

    /// <summary>
    /// The key is the current language's ToString followed by "Explain".
    /// </summary>
    public string GetInfo() {
        string name = System.Enum.GetName(typeof(CarPropType), CarPropType.说明);
        string str = PlatformMetaData.Instance.language.ToString();
        return mJson[str + "Explain"];
    }

    /// <summary>
    /// The JSON key is the enum member's name, so renaming a member changes which key is read; a
    /// missing key reads as 0.
    /// </summary>
    public float GetCarProp(CarPropType carPropType) {
        string name = System.Enum.GetName(typeof(CarPropType), carPropType);
        return mJson[name].AsFloat;
    }

    public float GetCarProp(string carPropStr) {
        return mJson[carPropStr].AsFloat;
    }

    public JSONNode GetCarPropJson(string carPropStr) {
        return mJson[carPropStr];
    }

    /// <summary>
    /// Declared without override, so it is used only when called through a CarConfig reference, not
    /// through object.
    /// </summary>
    public string ToString() {
        return "Type=" + GetCarType().ToString()
        + "; hp=" + GetHp().ToString()
        + "; initSpeed=" + GetInitSpeed()
        + "; midSpeed=" + GetMidSpeed().ToString()
        + "; addSpeed= " + GetAddSpeed().ToString()
        + "; maxSpeed=" + GetMaxSpeed()
        + "; gold=" + GetGold().ToString()
        + "; Energy=" + GetEnergy().ToString()
        + "; ReEnergy=" + GetReEnergy().ToString()
        + "; info=" + GetInfo();
    }
}
