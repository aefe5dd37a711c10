/*
 * Builds a menu that opens the prop, car and girl screens and decides which car button to show.
 * InitUI wires all buttons and localized labels. It then either hides both car buttons when the
 * buyCar bundle check passes, or calls SetInventCarButton. SetInventCarButton maps the state from
 * SetCarBtnState to button visibility through SetBtnActive. The AD panel starts hidden; ButtonUp
 * shows it, and ButtonBack only hides it again without closing the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;
using System.Collections.Generic;

public class UIPromote : MonoBehaviour
{
    public enum CarBtnState
	{
		InventCar,//放石头画面时，显示载具获得
		Hide,//所有骑手都有载具，显示那黑蒙板
		Scan,//当骑手有载具在非实体显示状态时，显示载具扫描按钮
	}
    private List<int> mCarIds = new List<int>();
    GameObject mUpChoose;
    /// <summary>
    /// Last result of SetCarBtnState, refreshed only by SetInventCarButton.
    /// </summary>
    CarBtnState mCarBtnState;
    private Button mbuyCarBtn;
    private Button mSenCarBtn;
    private Button mUpBtn;
    public static UIPromote Create(int rank = 1)
    {
        GameObject obj = UIManager.GetInstance().CreateUI("UI/UIPromote");
        obj.SetActive(true);
        UIPromote UI = obj.GetComponent<UIPromote>();
        UI.InitUI(rank);
        return UI;
    }
    public void InitUI(int rank)
    {
        int carOpendNum = ConfigManager.GetInstance().carOpendNum;
        int carMaxNum = CarManager.GetInstance().GetCarCount();
        Gow ctrl = Gow.c(gameObject);
        mUpChoose = ctrl.Find("AD");
        mUpChoose.SetActive(false);
        mUpBtn = ctrl.Find<Button>("Button");
        mUpBtn.onClick.AddListener(() => { ButtonUp(); });
        mUpBtn.gameObject.SetActive(true);

        ctrl.Find<Button>("Button_Props").onClick.AddListener(() => { ButtonProps(); });
        ctrl.Find<Button>("Button_Car").onClick.AddListener(() => { ButtonCar(); });
        ctrl.Find<Button>("Button_Girl").onClick.AddListener(() => { ButtonGirl(); });
        ctrl.Find<Button>("Button_Back").onClick.AddListener(() => { ButtonBack(); });
        mbuyCarBtn = ctrl.Find<Button>("Button2");
        mbuyCarBtn.gameObject.SetActive(carOpendNum < carMaxNum);
        mSenCarBtn = ctrl.Find<Button>("Button3");
        mbuyCarBtn.onClick.AddListener(() => { ButtonBuyCar(); });
        mSenCarBtn.onClick.AddListener(() => { ButtonSenCar(); });

        ctrl.Find<Text>("activationText").text = ConfigManager.GetInstance().GetText("activation_car");
        ctrl.Find<Text>("uptext").text = ConfigManager.GetInstance().GetText("up");
        ctrl.Find<Text>("proptext").text = ConfigManager.GetInstance().GetText("prop");
        ctrl.Find<Text>("cartext").text = ConfigManager.GetInstance().GetText("car");
        ctrl.Find<Text>("girltext").text = ConfigManager.GetInstance().GetText("girl");
        if (BundleManager.CheckCtrlBundle("buyCar"))
        {
            SetBtnActive(false, false);
        }
        else
        {
            SetInventCarButton();
        }
    }

    /// <summary>
    /// Walks the configured car ids, counting those CarManager has info for; car id 9 is counted
    /// but skips the entity check. The first counted car that is not an entity returns Scan. If
    /// every id had info the result is Hide, otherwise InventCar. Example: ids 1, 2, 9 with info
    /// only for 1 and 9, where car 1 is an entity, gives a count of 2 of 3, so InventCar. An empty
    /// id list gives Hide.
    /// </summary>
    CarBtnState SetCarBtnState()
    {
        mCarIds = ConfigManager.GetInstance().GetCarIds(true);
        int count = 0;
        foreach (var item in mCarIds)
        {
            int carId = item;
            Car carInfo = CarManager.GetInstance().GetCarInfo(carId);
            if (carInfo == null)
                continue;
            count++;
            if (carInfo.carId == 9)
                continue;
            if (!carInfo.isEntity)
            {
                return CarBtnState.Scan;
            }
        }
        if (mCarIds.Count == count)
        {
            return CarBtnState.Hide;
        }
        return CarBtnState.InventCar;
    }

    void SetInventCarButton()
    {
        mCarBtnState = SetCarBtnState();
        switch (mCarBtnState)
        {
            case CarBtnState.InventCar:
                SetBtnActive(true, false);
                break;
            case CarBtnState.Hide:
                SetBtnActive(false, false);
                break;
            case CarBtnState.Scan:
                SetBtnActive(false, true);
                break;
            default:
                break;
        }
    }

    void SetBtnActive(bool buyCar, bool senCar)
    {
        mbuyCarBtn.gameObject.SetActive(buyCar);
        mSenCarBtn.gameObject.SetActive(senCar);
        // The inventCar bundle check overrides the caller and hides the scan button whatever
        // senCar was.
        if (BundleManager.CheckCtrlBundle("inventCar"))
            mSenCarBtn.gameObject.SetActive(false);
    }

    void ButtonUp()
    {
        mUpChoose.SetActive(true);
    }

    void ButtonProps()
    {
        UIPropSelect.Create();
        // Each navigation button opens its screen and then hides the AD panel via ButtonBack; this
        // menu itself stays alive.
        ButtonBack();
    }

    /// <summary>
    /// The car screen receives a JSON node whose skillName and skillInfo fields are empty strings.
    /// </summary>
    void ButtonCar()
    {
        JSONNode jsonNode = new JSONClass();
        jsonNode["skillName"] = string.Empty;
        jsonNode["skillInfo"] = string.Empty;
        UICarChoose.Create(jsonNode, 0,false);
        ButtonBack();       
    }

    void ButtonGirl()
    {
        UIGirlChoose.CreateGirlChoose();
        ButtonBack();
    }

    void ButtonBack()
    {
        mUpChoose.SetActive(false);
    }

    void ButtonBuyCar()
    {
        UIShop.CreateShop(ShopType.car);
    }

    void ButtonSenCar()
    {
        UIScanKeyNew.Create(false);
    }
}
