/*
 * Drives one cell of the prop selection grid: shows a prop's icon, name or unlock cost, and lets
 * the player unlock, equip or unequip it. CreatePropItem clones a template under a numbered slot.
 * InitUI reads the prop JSON plus the lock and selection state from PropManager, then UIRefresh
 * draws the cell. Clicking opens one of two info panels owned by the parent UIPropSelect and
 * shared by every cell. The panel's action button leads either to the unlock flow (confirm, then a
 * prop_unlock request) or to PropSelect, which keeps PropManager's selection in step with the
 * cell.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using SimpleJSON;

public class UIPropItem : MonoBehaviour
{
	private string mUnlockCmd = "prop_unlock";
	private string mPropId;
	private bool mIsLock;
	private bool mIsSelected;
	private bool mIsDefaultUnlock;
	private UIPropSelect mUIPropSelect;
	private JSONNode mValue;
	private GameObject mNoChooseObj;
	private GameObject mPropInfo1;
	private GameObject mPropInfo2;
	private GameObject mDownFlag;
	private GameObject mUpFlag;
	private GameObject mMask;
	private GameObject mDefaultFlag;
	private GameObject mLock;
	private JSONClass mConsumeItemJson;
	private int mEnglishFontSize = 25;
	private int mLineCount;
	private int mNum;

	public static UIPropItem CreatePropItem(JSONNode commodityInfo, GameObject itemObj, GameObject parentObj, UIPropSelect uIPropSelect, bool isUnlock, int lineCount)
	{
		GameObject conObj = Tools.createGameObjectTr (itemObj, parentObj);
		conObj.SetActive (true);
		UIPropItem UI = conObj.GetComponent<UIPropItem> ();
		// The parent's name becomes the slot index, so it must parse as an integer. UIPropSelect
		// names its slots "0", "1" and so on.
		UI.InitUI (commodityInfo, uIPropSelect, isUnlock, lineCount, parentObj.name);
		return UI;
	}

	void Update()
	{

	}

	public void InitUI(JSONNode commodityInfop, UIPropSelect uIPropSelect, bool isUnlock, int lineCount, string fatherName)
	{
		mNum = int.Parse (fatherName);
		mLineCount = lineCount;
        mIsDefaultUnlock = isUnlock;
        mUIPropSelect = uIPropSelect;
        mIsSelected = false;
        mLock = Gow.c(gameObject).Find("lock");
        mNoChooseObj = Gow.c(gameObject).Find("choose");
        mPropInfo1 = Gow.c(mUIPropSelect.gameObject).Find("propInfo1");
        mPropInfo2 = Gow.c(mUIPropSelect.gameObject).Find("propInfo2");
        mUpFlag = Gow.c(gameObject).Find("upFlag");
        mDownFlag = Gow.c(gameObject).Find("downFlag");
        mDownFlag.SetActive(false);
        mUpFlag.SetActive(false);
        mMask = Gow.c(gameObject).Find("mask");
        mDefaultFlag = Gow.c(gameObject).Find("defaultFlag");
        mDefaultFlag.SetActive(false);
        gameObject.GetComponent<Button>().onClick.AddListener(OnPointerClick);
        mValue = commodityInfop;
        mPropId = (string)mValue["id"];
        // costGem holds JSON text, so it is parsed again into an object. The first key and value
        // of that object are the cost shown while the prop is locked.
        mConsumeItemJson = JSONNode.Parse((string)mValue["costGem"]).AsObject;
        // A lock value of 1 means locked. Default items that are still locked are unlocked on the
        // server straight away, with no confirmation.
        mIsLock = PropManager.GetInstance().GetPropLock(int.Parse(mPropId)) == 1 ? true : false;
        mIsSelected = PropManager.GetInstance().IsSelelctPorp(int.Parse(mPropId));
        if (mIsDefaultUnlock == true && mIsLock == true)
        {
            SendUnLockProp();
        }
        UIRefresh();
    }

    void UIRefresh()
    {
        Gow ctrl = Gow.c(gameObject);
        ctrl.Find<Image>("propIcon").sprite = ImageResource.LoadPropSkillSprite(int.Parse(mPropId));
        if (int.Parse(mPropId) == 12109)
        {
            UIManager.GetInstance().ImageChange(ctrl.Find<Image>("propIcon"));
        }
        if(mIsLock==false)
        {
            mLock.SetActive(false);
            ctrl.Find("name").SetActive(true);
            // The name field is keyed by the system language name plus "Name", e.g. English reads
            // "EnglishName". Any non-Chinese language also sets the font size to 25.
            ctrl.Find<Text>("name").text = (string)mValue[PlatformMetaData.Instance.language.ToString() + "Name"];
            if (PlatformMetaData.Instance.language != SystemLanguage.Chinese)
            {
                ctrl.Find<Text>("name").fontSize = mEnglishFontSize;
            }
        }
        else
        {
            mLock.SetActive(true);
            ctrl.Find("name").SetActive(false);
            ConsumableManager.GetInstance().SetRewardInfo(mConsumeItemJson, gameObject, 1);
        }
        if (mIsSelected == true)
        {
            mMask.SetActive(false);
            // Selection is recorded in PropManager here rather than in PropSelect, and the
            // IsSelelctPorp check keeps a prop from being added twice. Default items are only
            // flagged and never added.
            if (mIsDefaultUnlock == false)
            {
                if (PropManager.GetInstance().IsSelelctPorp(int.Parse(mPropId)))
                    return;
                PropManager.GetInstance().AddSelectProp(mPropId);
            }
            else
            {
                mDefaultFlag.SetActive(true);
                mDefaultFlag.GetComponentInChildren<Text>().text = ConfigManager.GetInstance().GetText("default");
            }
        }
        else
        {
            mMask.SetActive(true);
        }
    }

    void PropSelect()
    { 
        int selectPropCount = PropManager.GetInstance().SelectPropCount();
        if (mIsSelected == false)
        {
            // SelectePropCountSelf is the parent's maximum. With a maximum of 3 and 3 props
            // already selected, selecting a fourth shows the warning and leaves it unselected.
            if (selectPropCount >= mUIPropSelect.SelectePropCountSelf)
            {
                UIPopupInfo.Create(ConfigManager.GetInstance().GetText("tip_over_quantity"));
                mMask.SetActive(true);
                UIRefresh();
                return;
            }
            mIsSelected = true;
            mMask.SetActive(false);
            UIRefresh();
        }
        else
        {
            mIsSelected = false;
            mMask.SetActive(true);
            PropManager.GetInstance().RemoveSelectProp(mPropId);
        }
    }

    void UnLockProp()
    {
        if (!GameData.GetInstance().CheckBag(mConsumeItemJson))
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("warn_money_deficit"));
            return;
        }                                                                                                                                    
        // The prompt combines the delock_1 text, the amount of the first cost entry and the text
        // for that entry's key. Confirming sends the unlock request; cancelling restores the mask.
        string info = string.Format("{0}{1}{2}", ConfigManager.GetInstance().GetText("delock_1"),
                mConsumeItemJson[mConsumeItemJson.GetKey(0)].Value, ConfigManager.GetInstance().GetText(mConsumeItemJson.GetKey(0)), mValue["名称"]);
        UIPopupIf.Create(info, SendUnLockProp, CancelSend);
    }

    void SendUnLockProp()
    {
        JSONNode jsonNode = new JSONClass();
        jsonNode["propId"] = mPropId;
        NetManager.GetInstance().Send(mUnlockCmd, jsonNode, GetUnLockProp);
    }

    void CancelSend()
    {
        mMask.SetActive(true);
    }

    public void GetUnLockProp(JSONNode data)
    {
        // On ret 0 the prop is marked unlocked and PropSelect toggles its selection, so a newly
        // unlocked, unselected prop gets equipped if the maximum allows. A positive ret is itself
        // shown as the warning text; other values are ignored.
        if (data["ret"].AsInt == 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("congratulations") + ((string)mValue["名称"] + ConfigManager.GetInstance().GetText("unlock_succeed")));
            PropManager.GetInstance().SetPropLock(int.Parse(mPropId));
            mIsLock = false;
            PropSelect();
        }
        else if (data["ret"].AsInt > 0)
        {
            UIPopupWarn.Create((string)data["ret"]);
        }
    }

    public void OnClickItem(GameObject obj)
    {
        obj.SetActive(false);
        mDownFlag.SetActive(false);
        mUpFlag.SetActive(false);
        mNoChooseObj.SetActive(false);
        // The info panels are shared by all cells, and OnPointerClick adds a fresh listener on
        // every open, so the listeners are cleared here. Otherwise one click would also run the
        // actions of cells opened earlier.
        Gow.c(obj).Find<Button>("Button_Click").onClick.RemoveAllListeners();
        if (mIsDefaultUnlock == true)
        {
            return;
        }
        if (mIsLock == true)
        {
            UnLockProp();
            return;
        }
        else
        {
            PropSelect();
        } 
    }

    public void OnClickClose(GameObject obj)
    {
        obj.SetActive(false);
        mDownFlag.SetActive(false);
        mUpFlag.SetActive(false);
        mNoChooseObj.SetActive(false);
        mMask.SetActive(!mIsSelected);
        Gow.c(obj).Find<Button>("Button_Click").onClick.RemoveAllListeners();
    }

    public void OnPointerClick()
    {
        // Cells in the first row use propInfo1 and all later rows use propInfo2. Here mNum is the
        // slot index and mLineCount the column count.
        GameObject propInfo = mNum < mLineCount ? mPropInfo1 : mPropInfo2;
        mNoChooseObj.SetActive(true);
        propInfo.SetActive(true);
        Button btn = Gow.c(propInfo).Find<Button>("Button_Click");
        btn.onClick.AddListener(() => { OnClickItem(propInfo); });
        Gow.c(propInfo).Find<Button>("Button_Close").onClick.AddListener(() => { OnClickClose(propInfo); });
        Gow.c(propInfo).Find<Text>("textInfo").text = (string)mValue[PlatformMetaData.Instance.language.ToString() + "Explain"];
        Gow.c(propInfo).Find<Text>("BtnText").text = mIsSelected ? ConfigManager.GetInstance().GetText("button_disboard") : ConfigManager.GetInstance().GetText("button_equip");
		if (mIsDefaultUnlock == true)
		{
			Gow.c (propInfo).Find<Text> ("BtnText").text = ConfigManager.GetInstance ().GetText ("button_ok");
		}
		// Button text precedence: the locked text beats the default text, which beats equip or
		// unequip.
		if (mIsLock == true)
		{
			Gow.c (propInfo).Find<Text> ("BtnText").text = ConfigManager.GetInstance ().GetText ("button_delock");
		}
        // The first two rows show the up flag and deeper rows show the down flag. With 4 columns,
        // slot 6 is row 1 (up) and slot 9 is row 2 (down).
        if (mNum / mLineCount < 2)
        {
            mDownFlag.SetActive(false);
            mUpFlag.SetActive(true);
            return;
        }
        mDownFlag.SetActive(true);
        mUpFlag.SetActive(false);
    }
}
