/*
 * Generic warning popup with a text, an optional OK callback and an optional label. OK runs the
 * callback and then closes, while back closes without it.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;


public class UIPopupWarn : MonoBehaviour {
    private const string GUI_PATH = "UI/popup/UIPopupWarn";


    private SystemDelegate.VoidDelegate mConfirmDel;

    private Button mBtnOk;
    private Button mBtnBack;


    public static UIPopupWarn Create(string text, SystemDelegate.VoidDelegate confirmDel = null,string clickText=null) {
        GameObject gameObject = UIManager.GetInstance().CreateUI(GUI_PATH);
        UIPopupWarn root = gameObject.GetComponent<UIPopupWarn>();

        root.Init(text, confirmDel, clickText);

        return root;
    }

    private void Init(string text, SystemDelegate.VoidDelegate confirmDel, string clickText) {
        Gow.c(gameObject).Find<Text>("warnText").text = text;

		mConfirmDel = confirmDel;

        mBtnOk = Gow.c(gameObject).Find<Button>("Button_OK");
        mBtnOk.onClick.AddListener(Button_Ok);
        // A null clickText keeps the prefab's label; otherwise it is written to the "word" text
        // found from the popup root.
        if (clickText != null) {
            Gow.c(gameObject).Find<Text>("word").text = clickText;
        }
        mBtnBack = Gow.c(gameObject).Find<Button>("Button_Back");
		// The OK button's own "word" child is set to the localized button_ok text, searched from
		// the button rather than from the popup root.
		Gow.c(mBtnOk.transform.gameObject).Find<Text>("word").text = ConfigManager.GetInstance().GetText("button_ok");
		mBtnBack.onClick.AddListener(Button_Back);
	}

    public void Button_Ok() {
        if (mConfirmDel != null) {
            mConfirmDel();
        }

        Destroy(gameObject);
    }

    public void Button_Back() {
        Destroy(gameObject);
    }
}
