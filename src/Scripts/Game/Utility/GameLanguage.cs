/*
 * Lazily created singleton that localizes UI hierarchies. Init loads a JSON translation table and
 * picks the language from the first two letters of the system language name. SetUILanguage walks a
 * GameObject tree recursively. Images on objects named "word" get a sprite of the same texture
 * name from Resources under UI/language/<language>/. Texts on objects named "textword" use their
 * current text as a key into the table. For Chinese, both texts and images are left as they are.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI文字，UI图片语言切换
/// </summary>
public class GameLanguage
{

    static GameLanguage language = null;

    JSONNode jsonLanguage;

    LanguageType languageType;

    /// <summary>
    /// The first call creates and initializes the instance; later calls return the same one.
    /// </summary>
    public static GameLanguage GetLanguage()
    {
        if (language == null)
        {
            language = new GameLanguage();
            language.Init();
        }
        return language;
    }

    void Init()
    {
        try
        {
            // If loading fails it is logged and jsonLanguage stays null; GetText calls Init again
            // when it finds it null.
            jsonLanguage = Tools.LoadGameJson("Config/GameConfigLanguage");
        }
        catch (System.Exception)
        {
            Debug.LogError("本地语言文件加载失败！！");
        }

        // Enum names give the prefix: Korean gives "Ko", English "En", Chinese or
        // ChineseSimplified "Ch". Anything else, such as "Ja" from Japanese, falls back to
        // English.
        string language = Application.systemLanguage.ToString();
        language = language.Substring(0, 2);
        Debug.LogError(language);
        switch (language)
        {
            case "Ch":
                languageType = LanguageType.Ch;
                break;
            case "Ko":
                languageType = LanguageType.Ko;
                break;
            case "En":
                languageType = LanguageType.En;
                break;
            default:
                languageType = LanguageType.En;
                break;
        }
    }

    public void SetUILanguage(GameObject go)
    {
        if (go == null)
            return;
        if (go.name == "word" && go.transform.GetComponent<Image>() != null)
        {
            SetIamge(go);
        }

        // The text shown is used as the lookup key and replaced with the translation. The fitter
        // then sizes the box to the new text's preferred size.
        if (go.name == "textword" && go.transform.GetComponent<Text>() != null)
        {
            Tools.GetUGUI_Text(go).text = GetText(Tools.GetUGUI_Text(go).text);
            var fitter = go.AddComponent<ContentSizeFitter>();
            fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        }

        // Recursion visits every descendant depth-first, so calling this on a root localizes the
        // whole tree.
        if (go.transform.childCount > 0)
        {
            for (int i = 0; i < go.transform.childCount; i++)
            {
                SetUILanguage(go.transform.GetChild(i).gameObject);
            }
        }
    }

    private string GetText(string text)
    {
        string tarText = string.Empty;
        if(string.IsNullOrEmpty(text))
        {
            Debug.LogError("获取语言文件。传参为空！！！");
            return string.Empty;
        }

        if (jsonLanguage == null)
            Init();
        // For Chinese the key itself is returned, so the keys are the Chinese texts.
        if (languageType == LanguageType.Ch)
        {
            tarText = text;
        }
        else
        {
            // Reads table[key][language name], for example the "Ko" entry under the key. If it is
            // missing, an error is logged and the empty result is returned, which blanks the Text.
            tarText = jsonLanguage[text][languageType.ToString()];
            if (string.IsNullOrEmpty(tarText))
            {
                Debug.LogError("语言文字切换失败，语言："+languageType.ToString()+"  text="+text);
            }
        }
        return tarText;
    }

    private void SetIamge(GameObject go)
    {
        if (languageType == LanguageType.Ch)
            return;
        if(go == null || go.GetComponent<Image>() == null)
        {
            Debug.LogError("语言图片切换失败。传参为空！！！");
            return;
        }
        var oldImage = go.GetComponent<Image>();
        oldImage.overrideSprite = GetIamge(go);
        // Sizes the RectTransform to the pixel size of the texture now shown.
        go.GetComponent<RectTransform>().sizeDelta = new Vector2(oldImage.mainTexture.width, oldImage.mainTexture.height);
    }

    private Sprite GetIamge(GameObject go)
    {
        Sprite tarSprite = null;
        if (go == null || go.GetComponent<Image>() == null)
        {
            Debug.LogError("语言图片切换失败。传参为空！！！");
            return tarSprite;
        }
        // The name comes from the current texture, so a localized sprite must share its file name.
        // Resources.Load returns null when nothing is found, which leaves the original sprite
        // showing.
        string IamgeName = go.GetComponent<Image>().mainTexture.name;
        try
        {
            tarSprite = (Resources.Load("UI/language/" + languageType.ToString() + "/" + IamgeName, typeof(Sprite)) as Sprite);
        }
        catch (System.Exception)
        {
            Debug.LogError("语言图片切换失败，语言：" + languageType.ToString() + "  name="+IamgeName+"  go"+go.name);
        }
        return tarSprite;
    }
}
