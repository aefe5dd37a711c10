/*
 * Shows the update notice text held in GameData, with two close buttons that both destroy the
 * screen. A third button opens the update URL stored in GameData.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UINotice : MonoBehaviour
{
    //@Description： 提示框界面UI类。
    void Start()
    {

    }

    void Update()
    {

    }

    #region UI
    //@Description: 静态创建界面函数。
    public static UINotice Create()
    {
        GameObject _ui = UIManager.GetInstance().CreateUI("UI/UI/UINotice");
        UINotice _ui_script = _ui.GetComponent<UINotice>();
        _ui_script.Init();
        return _ui_script;
    }

    private void Init()
    {
        Gow.c(this.gameObject).Find<Text>("content").text = GameData.GetInstance().updateContent;
        Gow.c(this.gameObject).Find<Button>("Button_Back").onClick.AddListener(OnReturn);
        Gow.c(this.gameObject).Find<Button>("Back").onClick.AddListener(OnReturn);
        // The update button is hidden when BundleManager.CheckCtrlBundle("noticeUpdate") returns
        // true and shown otherwise.
        Gow.c(this.gameObject).Find("Button_Update").SetActive(!BundleManager.CheckCtrlBundle("noticeUpdate"));
        Gow.c(this.gameObject).Find<Button>("Button_Update").onClick.AddListener(OpenUrl);
    }
    /// <summary>
    /// 退出界面回调。
    /// </summary>
    private void OnReturn()
    {
        Destroy(this.gameObject);
    }
    /// <summary>
    /// 更新按钮回调。
    /// </summary>
    private void OpenUrl()
    {
        Application.OpenURL(GameData.GetInstance().mUrl);
    }
    #endregion
}
