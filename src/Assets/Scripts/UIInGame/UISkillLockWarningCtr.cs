/*
 * Keeps one lock warning icon per skill mark on screen. Init hides the template item, AddWarning
 * clones it once per new mark, and RemoveWarning destroys the clone. CheckWaning removes each mark
 * that PVPViewManager no longer reports.
 */
using System.Collections.Generic;
using UnityEngine;

public class UISkillLockWarningCtr : MonoBehaviour {

	/// <summary>
	/// 依赖prefab
	/// </summary>
	private GameObject mItem;
	private GameObject mView;
	/// <summary>
	/// Each mark maps to the live warning clone made for it.
	/// </summary>
	private Dictionary<string, UISkillLockWarning> mWarningDic = new Dictionary<string, UISkillLockWarning>();


	public static UISkillLockWarningCtr Create(GameObject parentObj)
	{
		GameObject prefab = Tools.createGameObjectTr("UI/UIInGame/UIskillWarningObj", parentObj);
		UISkillLockWarningCtr ctr = prefab.GetComponent<UISkillLockWarningCtr>();
		ctr.Init();

		return ctr;
	}

	void Init()
	{
		mView = Gow.Get(gameObject).Find("warning_content");
		mItem = Gow.Get(gameObject).Find("UIani_warning");
		// The template stays hidden, so only its clones are seen.
		mItem.SetActive(false);
	}

	/// <summary>
	/// 添加提示(去重)
	/// </summary>
	/// <param name="skillMark">skillMark</param>
	/// <param name="skillId">skillId</param>
	public void AddWarning(string skillMark, int skillId)
	{
		// A mark already present is ignored, so its first icon stays even if skillId differs.
		if (!mWarningDic.ContainsKey(skillMark))
		{
			mWarningDic[skillMark] = UISkillLockWarning.Create(skillId, mItem, mView);
		}
	}
	
	public void RemoveWarning(string skillMark)
	{
		if (mWarningDic.ContainsKey(skillMark))
		{
			mWarningDic[skillMark].DestroySelf();
			mWarningDic.Remove(skillMark);
		}
	}

	public void CheckWaning()
	{
		// Keys are copied first because RemoveWarning changes the dictionary, which would break a
		// foreach over its Keys.
		List<string> keyLIst = new List<string>();
		keyLIst.AddRange(mWarningDic.Keys);

		foreach(var item in keyLIst)
		{
			if(!PVPViewManager.GetInstance().IsHaveSkill(item))
			{
				RemoveWarning(item);
			}
		}
	}

}
