/*
 * Fills a car's six attribute rows (hp, sp, re_sp, g, v, a) with localized labels and value text.
 * Awake looks up one child object per attribute in the order of mCarPropTypes, and both refresh
 * methods walk the same array by index, so mAttrGos[i] always belongs to mCarPropTypes[i].
 * RefreshAttrs shows "value/right-hand value", taking the right-hand value from a second config
 * fetched with CarConfig.CARID(carType, 11) and folding in coloured skin bonuses. RefreshSkinAttrs
 * shows the base value followed by a separate bonus read from a JSON object.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CarAttribute : MonoBehaviour {
    List<GameObject> mAttrGos = new List<GameObject>();

    /// <summary>
    /// Display order of the rows. Child objects are named car_attrt_ plus the enum name, e.g.
    /// car_attrt_hp.
    /// </summary>
    CarPropType[] mCarPropTypes = {
        CarPropType.hp,
        CarPropType.sp,
        CarPropType.re_sp,
        CarPropType.g,
        CarPropType.v,
        CarPropType.a
    };

    /// <summary>
    /// Attaches the component to go or reuses an existing one, so Awake has run and the rows are
    /// cached before RefreshAttrs uses them.
    /// </summary>
    public static CarAttribute AddCarAttr(GameObject go, JSONNode jsonCar, CarSkinProp carSkinProp)
    {
        CarAttribute inst = Tools.GetOrCreateComponent<CarAttribute>(go);
        inst.RefreshAttrs(jsonCar, carSkinProp);

        return inst;
    }

    void Awake()
    {
        Gow ui = Gow.c(gameObject);

        foreach (CarPropType carProp in mCarPropTypes)
        {
            mAttrGos.Add(ui.Find("car_attrt_" + System.Enum.GetName(typeof(CarPropType), carProp)));
        }
    }

    public void RefreshAttrs(JSONNode jsonCar, CarSkinProp carSkinProp)
    {
        CarProp car = ConfigManager.GetInstance().GetCarProp(jsonCar);
        RefreshAttrs(car, carSkinProp);
    }

    public void RefreshAttrs(CarProp car, CarSkinProp carSkinProp)
    {
        int carType = car.GetCarType();
        CarConfig maxProp = ConfigManager.GetInstance().GetCarPropConfig(CarConfig.CARID(carType, 11));

        for (int i = 0; i < mCarPropTypes.Length; i++)
        {
            CarPropType carProp = mCarPropTypes[i];
            // The v row shows max_v instead of v, in both refresh methods.
            if (carProp == CarPropType.v) carProp = CarPropType.max_v;

            Gow.c(mAttrGos[i]).Find<Text>("word").text = ConfigManager.GetInstance().GetText(mAttrGos[i].name);
            Gow.c(mAttrGos[i]).Find<Text>("num").text = AddSkinBute(carSkinProp, carProp, car.GetCarProp(carProp), false) + AddSkinBute(carSkinProp, carProp, maxProp.GetCarProp(carProp), true);
        }
    }

    /// <summary>
    /// When the skin value is nonzero, it is added to iProp and the result is coloured green;
    /// otherwise the value is white. The left value ends in "/" and the right value does not.
    /// Example: hp 100 with a right value of 200 and no skin gives
    /// &lt;color=#ffffffff&gt;100/&lt;/color&gt;200. With a skin hp of 10, both values turn green
    /// and read 110/ and 210.
    /// </summary>
    string AddSkinBute(CarSkinProp carSkinProp, CarPropType carProp, float iProp, bool isMax)
    {
        float skinBute = carSkinProp.GetCarProp(carProp);
        if (skinBute != 0)
        {
            iProp += skinBute;
            if (!isMax)
            {
                return "<color=#13ec42ff>" + SetSign(iProp, carProp) + "/</color>";
            }
            else
            {
                return "<color=#13ec42ff>" + SetSign(iProp, carProp) + "</color>";
            }
        }
        else
        {
            string inum = SetSign(iProp, carProp);
            if (!isMax)
            {
                return "<color=#ffffffff>" + inum + "/</color>";
            }
            else
            {
                return inum;
            }
        }

    }


    //确认符号
    string SetSign(float iProp, CarPropType carProp)
    {
        // g is a fraction shown as a percentage, so 0.3 becomes 30%, and re_sp gets an s suffix.
        // Every other property prints the float unchanged.
        string inum = iProp.ToString();
        if (carProp == CarPropType.g)
        {
            inum = (iProp * 100).ToString() + "%";
        }
        if (carProp == CarPropType.re_sp)
        {
            inum = iProp + "s";
        }
        return inum;
    }

    public void RefreshSkinAttrs(CarProp car, SimpleJSON.JSONNode data)
    {
        int carType = car.GetCarType();
        JSONClass json = data.AsObject;
        CarConfig maxProp = ConfigManager.GetInstance().GetCarPropConfig(CarConfig.CARID(carType, 11));

        for (int i = 0; i < mCarPropTypes.Length; i++)
        {
            CarPropType carProp = mCarPropTypes[i];
            if (carProp == CarPropType.v) carProp = CarPropType.max_v;

            Gow.c(mAttrGos[i]).Find<Text>("word").text = ConfigManager.GetInstance().GetText(mAttrGos[i].name);
            // g and re_sp use the same percent and s formats as SetSign, and every other property
            // is truncated to an int. Example: g 0.25 with a JSON g of 0.05 reads 25% followed by
            // +5% at size 41.
            if (carProp == CarPropType.g)
            {
                Gow.c(mAttrGos[i]).Find<Text>("num").text = "<color=#ffffffff>" + car.GetCarProp(carProp) * 100 + "%</color>" + SkinBute(json, carProp);
            }
            else if (mCarPropTypes[i] == CarPropType.re_sp)
            {
                Gow.c(mAttrGos[i]).Find<Text>("num").text = "<color=#ffffffff>" + car.GetCarProp(carProp) + "s</color>" + SkinBute(json, carProp);
            }

            else
            {
                Gow.c(mAttrGos[i]).Find<Text>("num").text = "<color=#ffffffff>" + (int)car.GetCarProp(carProp) + "</color>" + SkinBute(json, carProp);
            }
        }
    }

    /// <summary>
    /// Returns an empty string when the JSON value under the property's enum name is zero or
    /// absent, so no bonus is shown for that property.
    /// </summary>
    string SkinBute(JSONClass json, CarPropType carProp)
    {

        if (json[carProp.ToString()].AsFloat == 0 || json[carProp.ToString()] == null)
        {
            return string.Empty;
        }
        else
        {
            string addNum = " +" + json[carProp.ToString()];
            if (carProp == CarPropType.g)
            {
                addNum = " +" + (json[carProp.ToString()].AsFloat * 100).ToString();
                addNum += "%";
            }
            else if (carProp == CarPropType.re_sp)
            {
                addNum += "s";
            }
            return "<size=41>" + addNum + "</size>";
        }
    }
}
