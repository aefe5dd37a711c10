/*
 * Reads a girl's name from "girlName" and type from "girlType" once in the constructor, then
 * exposes both read-only.
 */
using SimpleJSON;

public class GirlConfig {
    private string mName;
    private int mType;

    public GirlConfig(JSONNode girlJson) {
        mName = (string)girlJson["girlName"];
        mType = girlJson["girlType"].AsInt;
    }

    public string name {
        get {
            return mName;
        }
    }

    public int type {
        get {
            return mType;
        }
    }
}
