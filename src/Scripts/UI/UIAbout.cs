/*
 * Shows a static info screen. Create builds the prefab through the UI manager and Init wires its
 * buttons and fills its text, while Start and OnDestroy hide the car frame and then restore it for
 * as long as the screen exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SimpleJSON;

public class UIAbout : MonoBehaviour
{

    public UIAbout()
    {
    }

    void Start()
    {
        // OnDestroy shows the frame again, so closing by ButtonBack or by any other destruction
        // restores it.
        CarFrame.GetInstance().Show(false);
    }

    void Update()
    {
    }

    void OnDestroy()
    {
        CarFrame.GetInstance().Show(true);
    }

    public static UIAbout Create()
    {
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIAbout");
        UIAbout script = go.GetComponent<UIAbout>();

        script.Init();

        return script;
    }

    void Init()
    {
        new Gow(gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
        new Gow(gameObject).Find<Button>("Url").onClick.AddListener(Url);
        // The body is two localized entries joined with no separator between them.
        new Gow(gameObject).Find<Text>("content").text = ConfigManager.GetInstance().GetText("about_content1") + ConfigManager.GetInstance().GetText("about_content2");
        
    }

    void ButtonBack()
    {
        Destroy(gameObject);
    }

    void Url()
    {
        Application.OpenURL(ConfigManager.GetInstance().GetText("url_website"));
    }


}
