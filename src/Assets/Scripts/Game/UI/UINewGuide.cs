/*
 * Shows a paged tutorial for one guide type. InitUI reads the NewGuide config entry and takes the
 * image names from its "path" string. For each name it clones the page template into the container
 * and loads the sprite from Resources under ROOT_PATH. The OK button appears only on the last
 * page: OnPageChange shows or hides it as pages change. With a single page it is shown at once,
 * and horizontal scrolling and the select bar are turned off. Button_Ok destroys the screen.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class UINewGuide : MonoBehaviour
{
    //@Description：新手指导界面界面UI类。

    #region members
    private ScrollPage mScrollPage;
    private GameObject mBootContainer;
    private GameObject mBootItem;
    private Button mButtonOk;
    /// <summary>
    /// The page currently shown, updated from ScrollPage page-change events.
    /// </summary>
    private int mSelectIndex;
    /// <summary>
    /// The number of guide images, which is also the number of pages; the last page index is
    /// mBootCount - 1.
    /// </summary>
    private int mBootCount;
    private const string ROOT_PATH = "UI/img/NewGuide/";
    #endregion
    #region UI

    public static UINewGuide Create(string guideType)
    {
        //@description:新手指导界面静态创建类
        GameObject _ui = UIManager.GetInstance().CreateUI("UI/UI/UINewGuide");
        UINewGuide _ui_script = _ui.GetComponent<UINewGuide>();
        _ui_script.InitUI(guideType);
        return _ui_script;
    }

    public void InitUI(string guideType)
    {
        //@Description：界面初始化函数。
        JSONNode _json = ConfigManager.GetInstance().NewGuide(guideType).AsObject;
        // "path" holds a JSON array string of image names, each one appended to ROOT_PATH to load
        // a Sprite.
        JSONArray _img_id_as_array = JsonUtility.GetArray((string)_json["path"]);

        #region 获取界面控件
        Gow _gow = Gow.c(gameObject);
        mScrollPage = _gow.Find<ScrollPage>("boot_scroll_page_list");
        mBootContainer = _gow.Find("BootContainer");
        mBootItem = _gow.Find("boot_page");
        mButtonOk = _gow.Find<Button>("Button_OK");
        mButtonOk.onClick.AddListener(Button_Ok);
        _gow.PostPrefab(mBootItem);
        #endregion

        #region 初始化信息
        int _init = 0;
        mBootCount = _img_id_as_array.Count;
        // One page needs no paging, so OK appears at once and swiping is disabled.
        if (mBootCount == 1)
        {
            mButtonOk.gameObject.SetActive(true);
            ScrollRect _scroll = _gow.Find<ScrollRect>("boot_scroll_page_list");
            _gow.Find("boot_long_select_bar").SetActive(false);
            _scroll.horizontal = false;
        }
        else
        {
            mButtonOk.gameObject.SetActive(false);
        }
        for (int _img_i = 0; _img_i < mBootCount; _img_i++)
        {
            GameObject _obj = Tools.createGameObjectTr(mBootItem, mBootContainer);
            _obj.SetActive(true);
            Gow.c(_obj).Find<Image>("ImageBoot").sprite = Resources.Load(ROOT_PATH + (string)_img_id_as_array[_img_i], typeof(Sprite)) as Sprite;
            UIManager.GetInstance().ImageChange(Gow.c(_obj).Find<Image>("ImageBoot"));

            // Only the first pass sets the index, so the guide always opens on page 0.
            if (_img_i == 0)
            {
                mSelectIndex = _init;
            }
        }
        mScrollPage.SetPageIndex(mSelectIndex);
        mScrollPage.OnPageChanged += OnPageChange;
        #endregion
    }
    private void OnPageChange(int selectPage)
    {
        //@Description：界面分页加载回调函数；
        mSelectIndex = selectPage;
        // For example, with 4 pages OK becomes visible on page index 3 and hides again when the
        // player swipes back.
        if (mSelectIndex == mBootCount - 1)
        {
            mButtonOk.gameObject.SetActive(true);
        }
        else
        {
            mButtonOk.gameObject.SetActive(false);
        }

    }
    public void Button_Ok()
    {
        //@Description：退出按钮回调函数。
        Destroy(gameObject);
    }
    #endregion

}
