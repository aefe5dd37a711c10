/*
 * Scrollable rule-text popup. Create spawns the prefab, and Init places the message in a content
 * grid sized to fit the text and keeps an optional callback. Button_Back runs that callback before
 * destroying the panel.
 */
using UnityEngine.UI;
using UnityEngine;


public class UIActivityRule : MonoBehaviour
{
    const string GUI_PATH = "UI/popup/UIActivityRule";
    SystemDelegate.VoidDelegate mConfirmDel;

    public static UIActivityRule Create(string msgInfo, SystemDelegate.VoidDelegate confirmDel = null)
    {
        GameObject goTmp = UIManager.GetInstance().CreateUI("UI/UIActivity/UIActivityRule");
        UIActivityRule pPanel = goTmp.GetComponent<UIActivityRule>();
        pPanel.Init(msgInfo, confirmDel);
        return pPanel;
    }

    void Init(string msgInfo, SystemDelegate.VoidDelegate confirmDel)
    {
        mConfirmDel = confirmDel;
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(() => { Button_Back(); });
        Transform content = Gow.c(gameObject).Find<Transform>("Content");
        Transform info = Gow.c(gameObject).Find<Transform>("info");
        Tools.GetUGUI_Text(info,null).text = msgInfo;
        // The info text is moved under Content, and the grid cell is set to 620 wide by the text's
        // preferred height, so the single cell grows with the length of the message.
        info.transform.parent = content;
        content.GetComponent<GridLayoutGroup>().cellSize = new Vector2(620, Tools.GetUGUI_Text(info, null).preferredHeight);
        // Content is moved back to its local origin after resizing.
        content.localPosition = Vector3.zero;
    }
    public void Button_Back()
    {
        if (mConfirmDel != null)
        {
            mConfirmDel();
        }
        Destroy(gameObject);
    }
}
