/*
 * Purchase result popup. It reads the award object from the message data and shows one item from
 * it: either a car with its material sprite and localized name, or a consumable icon and text.
 * Both OK and back call Button_Ok, so the confirm callback runs however the popup is closed.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;


public class UIPopupMsg : MonoBehaviour {
    private const string GUI_PATH = "UI/popup/UIPopupMsg";


    private SystemDelegate.VoidDelegate mConfirmDel;

    private Button mBtnOk;
    private Button mBtnBack;


    public static UIPopupMsg Create(MsgInfo msgInfo, SystemDelegate.VoidDelegate confirmDel = null) {
        GameObject gameObject = UIManager.GetInstance().CreateUI(GUI_PATH);
        UIPopupMsg root = gameObject.GetComponent<UIPopupMsg>();

        root.Init(msgInfo, confirmDel);

        return root;
    }

    private void Init(MsgInfo msgInfo, SystemDelegate.VoidDelegate confirmDel) {
        Gow owner = Gow.c(gameObject);

        mConfirmDel = confirmDel;

        mBtnOk = owner.Find<Button>("Button_OK");
        mBtnOk.onClick.AddListener(Button_Ok);

        mBtnBack = owner.Find<Button>("Button_Back");
        mBtnBack.onClick.AddListener(Button_Ok);

        // Only the first key of the award object is read, so an award with several entries shows
        // just that one.
        JSONNode obj = msgInfo.GetMsgData()["award"];
        JSONClass objData = obj.AsObject;

		mBtnOk.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("button_ok");

		Gow.c(gameObject).Find<Text>("msgText").text = ConfigManager.GetInstance().GetText("buy_success");

		Text tempObj = owner.Find<Text>("obj_text");
		if (msgInfo.GetMsgType()==MsgType.buy_car) {
			int temp = objData[objData.GetKey(0)]["carId"].AsInt;
			int temp1 = objData[objData.GetKey(0)]["carMaterial"].AsInt;
			ImageResource.LoadCarSprite(owner.Find<Image>("obj_icon"), temp,true, temp1);
			// The chained assignment writes the localized car name back into the award data and
			// then displays it.
			tempObj.text= objData[objData.GetKey(0)]["carName"] = ConfigManager.GetInstance().GetText("car_name_" + temp);
		} else {
			// The consumable icon is resolved from the whole award object, while the label is the
			// first entry's value.
			owner.Find<Image>("obj_icon").sprite = ConsumableManager.GetInstance().GetIcon(objData);
			tempObj.text = objData[objData.GetKey(0)];
		}

    }

    /// <summary>
    /// 确定按钮
    /// </summary>
    public void Button_Ok() {
        if (mConfirmDel != null) {
            mConfirmDel();
        }
		Destroy (gameObject);
    }

    

}
