/*
 * Shows a payment menu for one GoodInfo and starts a purchase through Purchase on the chosen
 * channel. CreatePayMenu instantiates and activates the prefab, then InitUI stores the good, fills
 * the fee, item name and quantity texts, and wires the Ali, WX and Back buttons. The pay buttons
 * leave the menu open; only Back destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;


class UIPayMenu : MonoBehaviour
{
    private Text mMoney;
    private Text mCommodityName;
    private Text mCommodityNum;
    private Button mBtnAli;
    private Button mBtnWX;
    private Button mBtnBack;

    public static UIPayMenu CreatePayMenu(GoodInfo goodInfo)
    {
        GameObject payMenuObj = UIManager.GetInstance().CreateUI("UI/UIShop/UIPayMenu");
        payMenuObj.SetActive(true);
        UIPayMenu payMenu = payMenuObj.GetComponent<UIPayMenu>();
        payMenu.InitUI(goodInfo);
        return payMenu;
    }

    private GoodInfo mGoodInfo;
    public void InitUI(GoodInfo goodInfo)
    {
        Gow ctrl = Gow.c(gameObject);
        mMoney = ctrl.Find<Text>("fee_num");
        mCommodityName = ctrl.Find<Text>("com_text");
        mCommodityNum = ctrl.Find<Text>("com_num");
        mGoodInfo = goodInfo;
        mBtnAli = ctrl.Find<Button>("Button_Ali");
        mBtnAli.onClick.AddListener(StartAliPay);
        mBtnWX = ctrl.Find<Button>("Button_WX");
        mBtnWX.onClick.AddListener(StartWXPay);
        mBtnBack = ctrl.Find<Button>("Button_Back");
        mBtnBack.onClick.AddListener(Close);
        mMoney.text = mGoodInfo.fee + "元";
        mCommodityName.text = ConfigManager.GetInstance().GetText(mGoodInfo.awardId) + "：";
        mCommodityNum.text = mGoodInfo.awardNum.ToString();
        // For car goods, awardNum is treated as a car id and replaced by that car's name text. For
        // example, awardNum 5 shows the text for "car_name_5".
        if (mGoodInfo.shopType == ShopType.car)
            mCommodityNum.text = ConfigManager.GetInstance().GetText("car_name_" + mGoodInfo.awardNum);
    }



    public void Close()
    {
        Destroy(gameObject);
    }

    public void StartAliPay()
    {
        Purchase.GetInstance ().StartPay (mGoodInfo, PayChannel.AliPay);
    }


    public void StartWXPay()
    {
        Purchase.GetInstance().StartPay(mGoodInfo, PayChannel.WXPay);
    }
}
