/*
 * A lazily created singleton that keeps car skins grouped by car id, and the player's cars keyed
 * by car id. The constructor subscribes to "on_login", and login reloads the skins from config, so
 * GetInstance must be called before login for that reload to happen. Cars come in through InitCars
 * or AddOrRefreshCar, and the lookup methods read from both maps.
 */
using System.Collections.Generic;

using SimpleJSON;

public class CarManager {
    
    private static CarManager sInstance = null;

    private Dictionary<int, List<CarSkinProp>> mSkinData = new Dictionary<int, List<CarSkinProp>>();

    private Dictionary<int, Car> mCarData = new Dictionary<int, Car>();

    private CarManager() {
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", OnLogin);
    }

    public static CarManager GetInstance() {
        if(sInstance == null) {
            sInstance = new CarManager();
        }
        return sInstance;
    }

    private void OnLogin(JSONNode loginJson){
        InitSkins(ConfigManager.GetInstance().GetCarSkins());
    }

    public void InitSkins(JSONNode jsonArray) {
        // Clears all skins and rebuilds them. Skins that share a carId are kept in the order they
        // were read.
        mSkinData.Clear();
        for (int i = 0; i < jsonArray.Count; i++) {
            JSONClass skinJson = jsonArray[i].AsObject;
            if (!mSkinData.ContainsKey(skinJson["carId"].AsInt)) {
                mSkinData[skinJson["carId"].AsInt] = new List<CarSkinProp>();
            }
            CarSkinProp skinData = new CarSkinProp(skinJson);
            mSkinData[skinJson["carId"].AsInt].Add(skinData);
        }
    }

    public List<CarSkinProp> GetCarSkins(int carId) {
        // An unknown carId throws KeyNotFoundException from the dictionary indexer, unlike
        // GetCarSkinProp, which falls back to an empty prop.
        List<CarSkinProp> skinList = mSkinData[carId];
        return skinList;
    }

    public CarSkinProp GetCarSkinProp(int carId, int materialId) {
        if (!mSkinData.ContainsKey(carId)) {
            return new CarSkinProp(new JSONClass());
        }
        List<CarSkinProp> propList  = (List<CarSkinProp>)mSkinData[carId];
        // The first skin with a matching material id wins. A miss, like an unknown car, returns a
        // prop built from an empty JSONClass and never null.
        foreach (CarSkinProp prop in propList) {
            if (prop.GetMaterailId() == materialId) {
                return prop;
            }
        }

        return new CarSkinProp(new JSONClass());
    }

    public void InitCars(JSONNode data) {
        mCarData.Clear();
        for(int i = 0; i < data.Count; i++){
            AddOrRefreshCar(data[i]);
        }
    }

    public void AddOrRefreshCar(JSONNode data) {
        Car newss = new Car(data);
        // A car with the same carId replaces the one already stored.
        mCarData[newss.carId] = newss;
    }

    public int  getBuyCarId() {
        // Returns the first stored car whose id is between 5 and 8, in dictionary enumeration
        // order, or 0 when there is none.
        foreach (Car it in mCarData.Values) {
            if (it.carId >= 5 && it.carId <= 8) {
                return it.carId;
            }
        }

        return 0;
    }

    public bool IsContainsCar(int carId) {
        return mCarData.ContainsKey(carId);
    }

    public Car GetCarInfo(int id) {
        if (mCarData.ContainsKey(id)) {
            return mCarData[id];
        } 
        
        return null;
    }

    public int GetCarCount() {
        return mCarData.Count;
    }

}
