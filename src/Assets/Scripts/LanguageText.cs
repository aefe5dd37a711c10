/*
 * Fills the Text component on the same GameObject with the ConfigManager string for languageId. On
 * Start it initialises ConfigManager first if needed. Both Refresh overloads log an error and
 * return when no Text is attached.
 */
using UnityEngine;

using UnityEngine.UI;
using SimpleJSON;

/// <summary>
/// 文本语言化
/// </summary>
public class LanguageText : MonoBehaviour
{

    [SerializeField]
    public LanType lType;

    public string languageId;

    void Start()
    {
        if (!ConfigManager.GetInstance().IsInit()) {
            ConfigManager.GetInstance().Init();
        }
        Refresh();
    }

    public void Refresh () {
        Text label = gameObject.GetComponent<Text>();
        if (label == null)
        {
            Debug.LogError("no Text found");
            return;
        }
        label.text = ConfigManager.GetInstance().GetText(languageId);
    }

    public void Refresh(params object[] paramStrs)
    {
        Text label = gameObject.GetComponent<Text>();
        if (label == null)
        {
            Debug.LogError("no Text found");
            return;
        }

        // The localized string is used as a format pattern. For example, "{0} wins" with "3" gives
        // "3 wins", while placeholders beyond the supplied arguments make string.Format throw
        // FormatException.
        label.text = string.Format(ConfigManager.GetInstance().GetText(languageId), paramStrs);
    }
}
