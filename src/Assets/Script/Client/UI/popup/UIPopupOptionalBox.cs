/*
 * Confirm dialog with a "do not prompt again" toggle. The toggle starts false on each open, and
 * every click flips it, shows or hides the agree object and reports the new value to the select
 * callback. OK runs the confirm callback and then closes, while back only closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupOptionalBox : MonoBehaviour {

    private bool mIsSelect = false;
    private GameObject mTipObj;
    private SystemDelegate.VoidDelegate mConfirmDel;
    private SystemDelegate.BoolDelegate mSelectDel;

    public static UIPopupOptionalBox Create(string msg, SystemDelegate.VoidDelegate confirmDel, SystemDelegate.BoolDelegate selectTipDel) {
        var guiPath = "UI/popup/UIPopupOptionalBox";
        GameObject gameObject = UIManager.GetInstance().CreateUI(guiPath);
        UIPopupOptionalBox root = gameObject.GetComponent<UIPopupOptionalBox>();
        root.Init(msg, confirmDel, selectTipDel);

        return root;
    }

    private void Init(string msg, SystemDelegate.VoidDelegate confirmDel, SystemDelegate.BoolDelegate selectTipDel) {
        // Reset on every Init, so the toggle never carries over from an earlier popup; the select
        // callback is not called for this starting state.
        mIsSelect = false;
        mConfirmDel = confirmDel;
        mSelectDel = selectTipDel;

        Gow.c(gameObject).Find<Text>("msg").text = msg;
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(OnClickBack);
        Gow.c(gameObject).Find<Button>("Button_OK").onClick.AddListener(OnClickConfirm);
        Gow.c(gameObject).Find<Button>("NoPromptButton").onClick.AddListener(OnClickSelect);
        mTipObj = Gow.c(gameObject).Find("agree");
        mTipObj.SetActive(mIsSelect);
    }

    private void RefreshSelectState() {
        mIsSelect = !mIsSelect;
        mTipObj.SetActive(mIsSelect);
    }

    //按钮：不用了
    public void OnClickBack() {
        Destroy(this.gameObject);
    }

    //按钮：确认
    public void OnClickConfirm() {
        if (mConfirmDel != null) {
            mConfirmDel();
        }
        Destroy(this.gameObject);
    }

    //按钮：不再提示
    public void OnClickSelect() {
        RefreshSelectState();
        if (mSelectDel != null) {
            // The callback gets the state after the flip, e.g. the first click passes true.
            mSelectDel(mIsSelect);
        }
    }

}
