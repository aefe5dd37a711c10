/*
 * Shows a short text popup that removes itself. Create sets the text right away, and Start then
 * begins a coroutine that destroys the popup 2 seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPopupInfo : MonoBehaviour
{
    private const string GUI_PATH = "UI/popup/UIPopupInfo";

    public static UIPopupInfo Create(string text)
    {
        GameObject ui =
            UIManager.GetInstance().CreateUI(GUI_PATH);
        UIPopupInfo uiPopupInfo = ui.GetComponent<UIPopupInfo>();
        uiPopupInfo.InitUI(text);
        return uiPopupInfo;
    }

    void Start()
    {
        StartCoroutine(DelayTime());
    }

    private void InitUI(string text)
    {
        Gow.c(this.gameObject).Find<Text>("infoText").text = text;
    }

    private IEnumerator DelayTime()
    {
        // The 2 second delay uses scaled time.
        yield return new WaitForSeconds(2.0f);
        Destroy(this.gameObject);
    }
}
