/*
 * Singleton that maps girl types to their GirlConfig and remembers the player's selected type.
 * Init clears and rebuilds the map from a JSON array, so a later entry with a repeated type
 * overwrites the earlier one. AddGirl uses Dictionary.Add, which throws ArgumentException if the
 * type is already present. GetGirlConfig returns null for unknown types.
 */
using System.Collections.Generic;
using SimpleJSON;

public class GirlManager {
    
    private static GirlManager sInstance = null;

    private int mGirlType = 0;

    private Dictionary<int, GirlConfig> mGirlDict = new Dictionary<int, GirlConfig>();

    public GirlManager () {
    }

    public static GirlManager GetInstance() {
        if (sInstance == null) {
            sInstance = new GirlManager();
        }
        return sInstance;
    }

    public void Init (JSONNode data, int girlType) {
        mGirlDict.Clear();
        JSONArray girlList = data.AsArray;
        for (int i = 0, count=girlList.Count; i < count; i++) {
            GirlConfig c = new GirlConfig(girlList[i]);
            mGirlDict[c.type] = c;
        }

        mGirlType = girlType;
    }

    public void AddGirl(JSONNode data) {
        GirlConfig c = new GirlConfig(data);
        mGirlDict.Add(c.type, c);
    }

	public int girlType {
		get { return mGirlType; }
        set { mGirlType = value; }
	}

    public GirlConfig GetGirlConfig(int girlType) {
        if (mGirlDict.ContainsKey(girlType)) {
            return mGirlDict[girlType];
        } else {
            return null;
        }
    }
}
