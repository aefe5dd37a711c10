/*
 * Shows the Android camera warning panel from its prefab. Both the back and OK buttons only
 * destroy the panel, and the OK label is filled from localized config text.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAndroidCameraWarn : MonoBehaviour {
    public UIAndroidCameraWarn(){

    }
    void Start () {
	
	}

    /// <summary>
    /// Init runs on the new instance before it is returned, so callers get a panel whose buttons
    /// are already wired.
    /// </summary>
    public static UIAndroidCameraWarn Create() {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIScan/UIAndroidCameraWarn");
        UIAndroidCameraWarn root = go.GetComponent<UIAndroidCameraWarn>();

        root.Init();

        return root;
    }

    private void Init() {
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(OnReturn);
        Gow.c(gameObject).Find<Button>("Button_OK").onClick.AddListener(OnReturn);
        Gow.c(gameObject).Find<Text>("okword").text = ConfigManager.GetInstance().GetText("button_ok");
    }

    void Update () {
	
	}

    private void OnReturn() {
        Destroy(gameObject);
    }
}
