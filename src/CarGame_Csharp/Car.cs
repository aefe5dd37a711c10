/*
 * Wraps one car's JSON node and reads every property straight from it. Setters, SetName,
 * AddCarSkin and ChangeCarSkin write into that same node, so carInfoJson always shows the edited
 * data. An empty carMaterials list stands for owning only the current material.
 */
using SimpleJSON;

/// <summary>An owned car as the server lists it (content.cars, a reward's car).</summary>
public class Car {
    private JSONNode mCarJson;

    public Car(JSONNode carJson) {
        mCarJson = carJson;
    }

    public JSONNode carInfoJson {
        get { return mCarJson; }
    }

    public int carId {
        get { return mCarJson["carId"].AsInt; }
    }

    public int materialId {
        get { return mCarJson["carMaterial"].AsInt; }
    }

    public bool isEntity {
        get { return mCarJson["isEntity"].AsInt == 1; }
    }

    public int nameCount {
        get { return mCarJson["nameCount"].AsInt; }
        // Writes back into the wrapped JSON, not into a separate field.
        set { mCarJson["nameCount"] = new JSONData(value); }
    }

    public JSONNode attriLevelsJson {
        get { return mCarJson["carLevel"]; }
    }

    public string GetName(string language) {
        // Looks up a language-prefixed key, e.g. language "en" reads "enName", falling back to
        // "carName" when that is empty.
        string name = (string)mCarJson[language + "Name"];
        if (string.IsNullOrEmpty(name)) {
            name = (string)mCarJson["carName"];
        }
        return name;
    }

    public void SetName(string language, string name) {
        mCarJson[language + "Name"] = name;
        // Both keys are set so that GetName returns the new name in any language that has no name
        // of its own.
        mCarJson["carName"] = name;
    }

    public bool HaveCarSkin(int material) {
        JSONArray skins = mCarJson["carMaterials"].AsArray;
        // An empty skin list means only the current material counts as owned.
        if (skins.Count == 0) {
            return material == materialId;
        }
        for (int i = 0; i < skins.Count; i++) {
            if (skins[i].AsInt == material) {
                return true;
            }
        }
        return false;
    }

    public void AddCarSkin(int carId, int material) {
        if (carId == this.carId && !HaveCarSkin(material)) {
            // Seeds an empty list with the current material first so it stays owned; current 2,
            // adding 5 gives [2, 5].
            if (mCarJson["carMaterials"].AsArray.Count == 0) {
                mCarJson["carMaterials"].Add(new JSONData(materialId));
            }
            mCarJson["carMaterials"].Add(new JSONData(material));
        }
    }

    public void ChangeCarSkin(int material) {
        mCarJson["carMaterial"] = new JSONData(material);
    }
}
