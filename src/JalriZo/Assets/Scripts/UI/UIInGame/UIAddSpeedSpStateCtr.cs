/*
 * Draws the speed-SP gauge and its prompts for the local car. InGameUI.Refresh calls Refresh,
 * which sizes the bar from SpeedSp and shows the full-gauge effect. Each time SpeedSp newly
 * reaches the configured minimum, it also spawns one tip on the car frame.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIAddSpeedSpStateCtr : MonoBehaviour
{
    public RectTransform barProgress;
    public Text barInterTex;
    public GameObject dialObj;
    public GameObject pointer;
    public GameObject fullEffectObj;

    public GameObject[] mDialGrids;
    private bool mIsShowSuperPointer;
    private int mEffectFridIndex;
    private float mSizeYDetal = 0;

    private int mLimitSp = 0;
    private bool mAllowAdd = false;
    private bool mAllowTip = false;
    public static UIAddSpeedSpStateCtr Create(GameObject parent)
    {
        // Instantiates the prefab under parent and returns the component on its root.
        GameObject obj = Tools.createGameObjectTr("UI/UIInGame/UIani_TiltSpeed", parent);

        UIAddSpeedSpStateCtr ins = obj.GetComponent<UIAddSpeedSpStateCtr>();
        return ins;
    }

    void Start ()
    {
        fullEffectObj.SetActive(false);
        dialObj.SetActive(false);
    }


    public void Refresh()
    {
        // The SpeedSp minimum is read again from the "前倾使用下限" config on every call.
        mLimitSp = ConfigManager.GetInstance().GetValueConfig()["前倾使用下限"].AsInt;

        // The bar's prefab height is captured on the first call, with 0 meaning it has not been
        // captured yet.
        if(mSizeYDetal == 0)
        {
            mSizeYDetal = barProgress.sizeDelta.y;
        }

        CarInfo info = PVPViewManager.GetInstance().GetMyCarController().GetCarInfo();
        barInterTex.text = info.SpeedSp.ToString();
        Vector2 sizeDelta = barProgress.sizeDelta;
        // The height is a share of the full height plus a floor of one fortieth: a full height of
        // 200 with SpeedSp 50 of 100 gives 100 + 5 = 105.
        sizeDelta.y = (mSizeYDetal * info.SpeedSp / info.SpeedSpMax) + (mSizeYDetal / 40);
        barProgress.sizeDelta = sizeDelta;

        // Outside the game, only the bar and its number are updated.
        if (!PVPMgrProvider.Get().GetMgr().IsInGame())
        {
            return;
        }

        bool allowAddOld = mAllowAdd;
        mAllowAdd = info.SpeedSp >= mLimitSp && !info.isFinishLine;
        // The tip is armed only on a rising edge, when SpeedSp reaches the minimum and the car is
        // not past the finish line.
        if (mAllowAdd && mAllowAdd != allowAddOld)
        {
            mAllowTip = true;
        }

        bool effectState = false;
        if (!info.isHaveSpeedSpBuff)
        {
            effectState = false;
        }
        // After both checks, the effect is shown exactly when SpeedSp equals SpeedSpMax.
        if (info.SpeedSp == info.SpeedSpMax)
        {
            effectState = true;
        }

        fullEffectObj.SetActive(effectState);


        // An armed tip waits while a speed buff is active, is shown once the buff ends, and is
        // then disarmed.
        if (mAllowTip && !info.isHaveSpeedSpBuff)
        {
            GameObject tipUI = Tools.createGameObjectTr("UI/addTipUI", CarFrame.GetInstance().gameObject);
            UIManager.GetInstance().ImageChange(tipUI.GetComponentInChildren<Image>());
            mAllowTip = false;
        }
    }

    public bool IsSuper()
    {
        CarInfo info = PVPViewManager.GetInstance().GetMyCarController().GetCarInfo();
        // Uses >=, unlike the equality check for the full effect.
        return info.SpeedSp >= info.SpeedSpMax;
    }
}
