/*
 * Runs one UI screen together with UIManager. On Start it registers itself unless SetInit has
 * already marked it. It then waits for its start Animation or Animator to stop before setting
 * isFinishAnim and calling postAnimDel. It also adds ButtonAudio to every child button and applies
 * English layout overrides when the platform language is English. On destroy it asks UIManager to
 * drop it unless it is marked as preloaded. The curOrder setter gives the object its own sorting
 * canvas and shifts any nested canvases by the same step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIComponent : MonoBehaviour
{
    //是否满屏
    public bool isFull = false;
    //是否忽略菜单点击
    public bool ignoreRayCast = false;
    //每个UI的Z是不一样，但是是可以相加的
    public float zAdd = 0;
    //请求的顺序,经常只是有单例的界面使用
    public int requestOrder = 0;

    public Animator startAnimator;
    public Animation startAnimation;


    public SystemDelegate.VoidDelegate focusDel;

    public SystemDelegate.VoidDelegate postAnimDel;

    public bool mIsInit = false;

    /// <summary>
    /// Only local z changes. RectTransform derives from Transform, so both getter branches read the
    /// same value.
    /// </summary>
    public float z
    {
        set
        {
            Vector3 localPos = transform.localPosition;
            localPos.z = value;
            transform.localPosition = localPos;
        }
        get
        {

            if (gameObject.GetComponent<RectTransform>() != null)
            {
                return gameObject.GetComponent<RectTransform>().localPosition.z;
            }

            return transform.localPosition.z;
        }
    }

    public bool isPreLoad = false;

    public bool isFinishAnim = false;

    public AdaptationInfo[] Adaptation;


    [SerializeField]
    public UILayer uiLayer = UILayer.none;

    /// <summary>
    /// Example: own order 5 with children at 6 and 8. Setting 10 gives a step of 5, so the children
    /// move to 11 and 13. A canvas created here starts at 0, so the children shift by the full
    /// value.
    /// </summary>
    public int curOrder
    {
        set
        {
            Canvas canvas = gameObject.GetComponent<Canvas>();
            if (canvas == null) {
                canvas = gameObject.AddComponent<Canvas>();
                // A raycaster is added only when the canvas is created here, and only if
                // ignoreRayCast is false, so new canvases can receive clicks.
                if (ignoreRayCast == false) {
                    Tools.GetOrCreateComponent<GraphicRaycaster>(gameObject);
                }
            }

            canvas.overrideSorting = true;
            int orderDelta = value - canvas.sortingOrder;
            canvas.sortingOrder = value;

            // Inactive children are included. The object's own canvas is skipped because its order
            // was already set directly.
            Canvas[] canvases = gameObject.GetComponentsInChildren<Canvas>(true);
            foreach (Canvas childCanvas in canvases)
            {
                if (childCanvas.gameObject == gameObject)
                    continue;
                childCanvas.sortingOrder += orderDelta;
            }
        }
        get
        {
            Canvas canvas = gameObject.GetComponent<Canvas>();
            if (canvas != null)
            {
                return canvas.sortingOrder;
            }
            return 0;
        }
    }

    //为按钮添加声音组件
    public void FindButton()
    {
        Button[] tranButton = gameObject.GetComponentsInChildren<Button>(true);
        foreach(Button btn in tranButton)
        {
            AddaudioSource(btn);
        }
    }

    //为按钮添加声音组件
    public void AddaudioSource(Button btn)
    {
        ButtonAudio btnAudio = btn.gameObject.GetComponent<ButtonAudio>();
        // The component is added only when missing, so calling this again does not stack audio
        // components.
        if (btnAudio == null)
        {
            btnAudio = btn.gameObject.AddComponent<ButtonAudio>();
        }
    }

    public void SetInit() {
        mIsInit = true;
    }

    public void OnResume()
    {
        if (focusDel != null)
        {
            focusDel();
        }
    }

    public void OnDestroy()
    {
        // Preloaded screens skip DestroyUI when they are destroyed.
        if (isPreLoad) return;
        UIManager.GetInstance().DestroyUI(this);
    }

    void Start()
    {

        // SetInit lets a caller that registered the screen already avoid a second AddUI.
        if (mIsInit == false)
        {
            UIManager.GetInstance().AddUI(this);
        }

        StartCoroutine(DelayStartAnim());

        FindButton();

        if (PlatformMetaData.Instance.language == SystemLanguage.English)
        {
            EnglishAdaptation();
        }
    }

    public void CloseAnim()
    {
        if (startAnimation != null)
        {
            // The components are removed at once, so the waiting loops in DelayStartAnim see null
            // and stop waiting.
            DestroyImmediate(startAnimation);
            startAnimation = null;
        }
        if (startAnimator != null)
        {
            DestroyImmediate(startAnimator);
            startAnimator = null;
        }
    }

    private void EnglishAdaptation()
    {
        if(Adaptation!=null)
        {
            foreach (AdaptationInfo adaptation in Adaptation)
            {
                GameObject needAdaptationObject = adaptation.needAdaptationObject;
                switch (adaptation.dataType)
                {
                    case AdaptationInfo.type.GameObject:
                        // The GameObject type always writes the position, even a zero one.
                        needAdaptationObject.transform.localPosition = adaptation.pos;
                        break;
                    case AdaptationInfo.type.Text:
                        needAdaptationObject.GetComponent<Text>().fontSize = adaptation.fontSize;
                        break;
                    case AdaptationInfo.type.UI:
                        // For the UI type, a zero size or position means keep the current value,
                        // so neither can be overridden to exactly zero this way.
                        if (adaptation.size != Vector2.zero)
                        {
                            needAdaptationObject.GetComponent<RectTransform>().sizeDelta = adaptation.size;
                        }
                        if (adaptation.pos != Vector3.zero)
                        {
                            needAdaptationObject.GetComponent<RectTransform>().anchoredPosition3D = adaptation.pos;
                        }
                        break;
                }
            }
        }
    }

    private IEnumerator DelayStartAnim()
    {
        float time = Time.time;
        // The Animation is waited out before the Animator. Each check repeats once per frame.
        while (startAnimation != null && startAnimation.isPlaying)
        {
            yield return 1;
        }

        while (startAnimator != null && Tools.IsAnimatorPlay(startAnimator))
        {
            yield return 1;
        }
        // One extra frame passes after both animations end before isFinishAnim is set and
        // postAnimDel runs.
        yield return 1;
        isFinishAnim = true;
        if (postAnimDel != null)
        {
            postAnimDel();
        }
    }

    void Update()
    {
    }
}

[System.Serializable]
public class AdaptationInfo
{
    public enum type
    {
        GameObject,
        Text,
        UI
    }
    public type dataType;
    public GameObject needAdaptationObject;
    public Vector3 pos;
    public Vector2 size;
    public int fontSize;
}
