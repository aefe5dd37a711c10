/*
 * Shows the iOS camera warning panel. Both buttons destroy it, and Init fills the OK label from
 * localized config text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIosCameraWarn : MonoBehaviour {


    public UIIosCameraWarn(){

    }

    void Start () {
	
	}
	
	void Update () {
	
	}

    /// <summary>
    /// Init runs on the new instance before it is returned, so callers get a panel whose buttons
    /// are already wired.
    /// </summary>
    public static UIIosCameraWarn Create() {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIScan/UIIosCameraWarn");
        UIIosCameraWarn root = go.GetComponent<UIIosCameraWarn>();

        root.Init();

        return root;
    }

    private void Init() {
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(OnReturn);
        Gow.c(gameObject).Find<Button>("Button_OK").onClick.AddListener(OnReturn);
        Gow.c(gameObject).Find<Text>("okword").text= ConfigManager.GetInstance().GetText("button_ok");
    }

    private void OnReturn() {
        Destroy(gameObject);
    }

}
