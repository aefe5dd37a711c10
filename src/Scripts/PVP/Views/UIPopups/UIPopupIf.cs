/*
 * Shows a yes or no popup with a message. Create loads the prefab and InitUI sets the text and the
 * OK label and hooks both buttons. Each button calls its delegate if one was given, and then
 * destroys the popup. The cancel delegate is optional, so Back may simply close the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPopupIf : MonoBehaviour
{
    private const string GUI_PATH = "UI/popup/UIPopupIf";
    public Text info;
    private SystemDelegate.VoidDelegate mConfirmDel;
    private SystemDelegate.VoidDelegate mCancleDel;
    private Button mBtnOk;
    private Button mBtnBack;

    public static UIPopupIf Create(string text, SystemDelegate.VoidDelegate confirmDel, SystemDelegate.VoidDelegate cancleDel = null)
    {
        GameObject ui = UIManager.GetInstance().CreateUI(GUI_PATH);
        UIPopupIf uiPopupWarn = ui.GetComponent<UIPopupIf>();
        uiPopupWarn.InitUI(text, confirmDel, cancleDel);
        return uiPopupWarn;
    }

    private void InitUI(string text, SystemDelegate.VoidDelegate confirmDel, SystemDelegate.VoidDelegate cancleDel)
    {
        // The OK label is replaced with the localized "sure" text, while the Back label keeps its
        // prefab text.
        Gow.c(this.gameObject).Find<Text>("ifText").text = text;
        mConfirmDel = confirmDel;
        mCancleDel = cancleDel;
        mBtnOk = Gow.c(this.gameObject).Find<Button>("Button_OK");
        mBtnOk.onClick.AddListener(Button_Ok);
        mBtnBack = Gow.c(this.gameObject).Find<Button>("Button_Back");
        mBtnBack.onClick.AddListener(Button_Back);
		mBtnOk.GetComponentInChildren<Text> ().text = ConfigManager.GetInstance().GetText ("sure");
    }

    public void Button_Ok()
    {
        // The delegate runs before Destroy, which Unity defers to the end of the frame, so the
        // callback still sees the popup.
        if (mConfirmDel != null)
        {
            mConfirmDel();
        }
        Destroy(gameObject);
    }

    public void Button_Back()
    {
        if (mCancleDel != null)
        {
            mCancleDel();
        }
        Destroy(gameObject);
    }
}
