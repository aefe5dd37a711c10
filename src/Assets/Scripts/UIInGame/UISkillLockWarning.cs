/*
 * Clones a hidden template under a parent, sets the clone's "obj/UI" image to the prop skill icon
 * for the given id and shows it; DestroySelf removes that clone.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillLockWarning : MonoBehaviour
{
	private Image mSkillicon;


	public static UISkillLockWarning Create(int skillId, GameObject itemObj, GameObject parentObj)
	{
		GameObject prefab = Tools.createGameObjectTr(itemObj, parentObj);
		UISkillLockWarning ctr = prefab.GetComponent<UISkillLockWarning>();
		ctr.Init(skillId);

		return ctr;
	}

	void Init(int skillId)
	{
		var obj = Gow.Get(gameObject).Find("obj");
		mSkillicon = Gow.Get(obj).Find<Image>("UI");
		mSkillicon.sprite = ImageResource.LoadPropSkillSprite(skillId);
		gameObject.SetActive(true);
	}

	public void DestroySelf()
	{
		Destroy(gameObject);
	}
}
