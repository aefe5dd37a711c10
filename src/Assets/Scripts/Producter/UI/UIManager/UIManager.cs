// The game's own UIManager, written from its callers: it opens the screens (Resources prefabs) under the UI root and keeps them in a stack.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    private const int ORDER_STEP = 10;
    private const int LAYER_ORDER = 1000;

    /// <summary>
    /// Set by the latest Awake, so GetInstance returns null until a UIManager has awoken.
    /// </summary>
    private static UIManager sInstance;

    public Camera cameraUI;

    //预加载时创建的界面不进界面栈
    public bool isPreLoad = false;

    //打开的界面，最后一个是当前界面
    private List<UIComponent> mUIList = new List<UIComponent>();

    //进入比赛时隐藏的界面
    private List<UIComponent> mHideList = new List<UIComponent>();

    public static UIManager GetInstance()
    {
        return sInstance;
    }

    void Awake()
    {
        sInstance = this;
        if (cameraUI == null)
        {
            // Falls back to the first camera among the children, inactive ones included.
            cameraUI = GetComponentInChildren<Camera>(true);
        }
    }

    //path 是 Resources 下的路径，如 "UI/UI/UIMain"
    public GameObject CreateUI(string path)
    {
        GameObject prefab = Resources.Load<GameObject>(path);
        if (prefab == null)
        {
            Debug.LogError("UI prefab not found: " + path);
            return null;
        }
        return CreateUI(prefab);
    }

    public GameObject CreateUI(GameObject prefab)
    {
        UIComponent preUI = prefab.GetComponent<UIComponent>();
        Transform parent = GetLayer(preUI == null ? UILayer.none : preUI.uiLayer);
        // Passing false for worldPositionStays keeps the prefab's local layout under the layer
        // transform.
        GameObject go = Instantiate(prefab, parent, false);
        // Dropping Unity's "(Clone)" suffix lets lookups by name match the prefab's name.
        go.name = prefab.name;

        UIComponent ui = go.GetComponent<UIComponent>();
        if (ui != null)
        {
            // Preloaded screens are initialized but get no curOrder and stay out of mUIList, so
            // GetCurUI, TurnBack and DestroyUIS never see them.
            if (isPreLoad)
            {
                ui.isPreLoad = true;
                ui.SetInit();
            }
            else
            {
                AddUI(ui);
            }
        }
        return go;
    }

    public void AddUI(UIComponent ui)
    {
        // SetInit runs even for a screen already listed; such a duplicate keeps its first position
        // and order.
        ui.SetInit();
        if (mUIList.Contains(ui))
        {
            return;
        }
        mUIList.Add(ui);
        // Orders rise by 10 per stacked screen and by 1000 per layer value; with layer none (0),
        // the third screen in the list gets 0 * 1000 + 3 * 10 = 30.
        ui.curOrder = (int)ui.uiLayer * LAYER_ORDER + mUIList.Count * ORDER_STEP;
    }

    //界面销毁时(UIComponent.OnDestroy)调用，重新聚焦下面的界面
    public void DestroyUI(UIComponent ui)
    {
        // Checked before removal, because afterwards the screen below would already be on top.
        bool isCur = GetCurUI() == ui;
        mUIList.Remove(ui);
        mHideList.Remove(ui);
        if (isCur)
        {
            ResumeCurUI();
        }
    }

    //关闭 ui 上面打开的所有界面
    public void DestroyUIS(UIComponent ui)
    {
        int index = mUIList.IndexOf(ui);
        if (index < 0)
        {
            return;
        }
        // Closes from the top down to just above ui, leaving ui itself open and current.
        for (int i = mUIList.Count - 1; i > index; i--)
        {
            CloseUI(mUIList[i]);
        }
        ResumeCurUI();
    }

    public UIComponent GetCurUI()
    {
        return mUIList.Count > 0 ? mUIList[mUIList.Count - 1] : null;
    }

    //当前的普通界面
    public UIComponent GetLowerUI()
    {
        for (int i = mUIList.Count - 1; i >= 0; i--)
        {
            if (mUIList[i].uiLayer == UILayer.none)
            {
                return mUIList[i];
            }
        }
        return null;
    }

    //普通界面之上的一层(弹框)，没有打开时为 null
    public UIComponent GetMidUI()
    {
        for (int i = mUIList.Count - 1; i >= 0; i--)
        {
            if (mUIList[i].uiLayer != UILayer.none)
            {
                return mUIList[i];
            }
        }
        return null;
    }

    //关闭当前界面，显示上一个；从比赛中返回时关闭比赛的界面，显示进比赛前的界面
    public void TurnBack()
    {
        if (mHideList.Count > 0)
        {
            // Walks backwards because CloseUI removes entries from mUIList; every screen not saved
            // by TurnToInGame is closed.
            for (int i = mUIList.Count - 1; i >= 0; i--)
            {
                if (!mHideList.Contains(mUIList[i]))
                {
                    CloseUI(mUIList[i]);
                }
            }
            foreach (UIComponent ui in mHideList)
            {
                ui.gameObject.SetActive(true);
            }
            mHideList.Clear();
        }
        else if (mUIList.Count > 0)
        {
            CloseUI(GetCurUI());
        }
        ResumeCurUI();
    }

    //进入比赛：隐藏大厅的界面
    public void TurnToInGame()
    {
        foreach (UIComponent ui in mUIList)
        {
            // Screens already inactive are not recorded, so a later TurnBack closes them along
            // with the in-game screens.
            if (ui.gameObject.activeSelf && !mHideList.Contains(ui))
            {
                ui.gameObject.SetActive(false);
                mHideList.Add(ui);
            }
        }
    }

    //登出：关闭所有界面，回到登录界面
    public void TurnBackToLogin()
    {
        for (int i = mUIList.Count - 1; i >= 0; i--)
        {
            CloseUI(mUIList[i]);
        }
        mHideList.Clear();
        // Removes a login screen still found by name before UILogin.Create makes a new one.
        Transform login = transform.Find("UILogin");
        if (login != null)
        {
            Destroy(login.gameObject);
        }
        EventNotificationCenter.GetInstance().Broadcast("on_logout");
        UILogin.Create();
    }

    //非中文时换成 UI/language/En/ 下同名的图
    public void ImageChange(Image image)
    {
        if (image != null)
        {
            image.sprite = LoadLanguageSprite(image.sprite);
        }
    }

    public void SpriteChange(SpriteRenderer renderer)
    {
        if (renderer != null)
        {
            renderer.sprite = LoadLanguageSprite(renderer.sprite);
        }
    }

    private Sprite LoadLanguageSprite(Sprite sprite)
    {
        string language = PlatformMetaData.Instance.GetLanguageWord();
        // A null sprite or an empty language word leaves the sprite as it is.
        if (sprite == null || string.IsNullOrEmpty(language))
        {
            return sprite;
        }
        // Keeps only the part after the last '/'; with no '/', LastIndexOf gives -1 and the whole
        // name is kept.
        string spriteName = sprite.name.Substring(sprite.name.LastIndexOf('/') + 1);
        Sprite languageSprite = Resources.Load<Sprite>("UI/language/" + language + "/" + spriteName);
        // Falls back to the original sprite when the language folder has no sprite of that name.
        return languageSprite != null ? languageSprite : sprite;
    }

    private Transform GetLayer(UILayer layer)
    {
        if (layer == UILayer.none)
        {
            return transform;
        }
        // Any other layer lives under a child named after the enum value, created on first use.
        Transform layerTrans = transform.Find(layer.ToString());
        if (layerTrans == null)
        {
            layerTrans = new GameObject(layer.ToString()).transform;
            layerTrans.SetParent(transform, false);
        }
        return layerTrans;
    }

    private void CloseUI(UIComponent ui)
    {
        // The lists change at once because Destroy only takes effect at the end of the frame.
        mUIList.Remove(ui);
        mHideList.Remove(ui);
        if (ui != null)
        {
            Destroy(ui.gameObject);
        }
    }

    private void ResumeCurUI()
    {
        UIComponent ui = GetCurUI();
        // A current screen still hidden by TurnToInGame is not resumed.
        if (ui != null && ui.gameObject.activeSelf)
        {
            ui.OnResume();
        }
    }
}
