/*
 * Clones a car-item template under a parent, activates the copy and hands its JSON node to Init.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class UIShopCarItem : MonoBehaviour {
    private int mCarId;
    public static UIShopCarItem Create(JSONNode value, GameObject itemObj, GameObject parentObj){
        GameObject shopObj = Tools.createGameObjectTr(itemObj, parentObj);  
        shopObj.SetActive(true);
        UIShopCarItem uiShop = shopObj.GetComponent<UIShopCarItem>();
        uiShop.Init(value);
        return uiShop;
    }

    private void Init(JSONNode value){

    }
}
