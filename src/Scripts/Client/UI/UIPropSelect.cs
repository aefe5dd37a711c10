/*
 * Builds the prop selection screen as a grid of numbered slot objects and fills it with one
 * UIPropItem per prop config entry. On Back it sends the chosen props to the server. The screen
 * closes only after a prop_select reply with ret 0, at which point PropManager takes the props
 * returned by the server. A positive ret shows its info text and keeps the screen open.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using SimpleJSON;

public class UIPropSelect : MonoBehaviour
{
	private GameObject mPropItemObj;
	private GameObject mListObj;
	private int mPropSelectMaxCount;
	private Button mButtonBack;
	private string mCmd = "prop_select";

	public int SelectePropCountSelf
	{ 
		get{return mPropSelectMaxCount;}
	}

	public static UIPropSelect Create()
	{
		GameObject obj = UIManager.GetInstance().CreateUI(UIPath.PATH_PropChoose);
		obj.SetActive(true);
		UIPropSelect UI = obj.GetComponent<UIPropSelect>();
		UI.InitUI();
		return UI;
	}

	public void InitUI()
	{
		mListObj = Gow.c(gameObject).Find("Content");
        mPropItemObj = Gow.c(gameObject).Find("prop_item");
        // The template stays in the hierarchy as the clone source but is hidden; CreatePropItem
        // activates each clone.
        mPropItemObj.SetActive(false);
        mPropSelectMaxCount = PropManager.GetInstance().propMaxCount;
        RefreshList(mPropItemObj);
        mButtonBack = Gow.c(gameObject).Find<Button>("Button_Back");
        Gow.c(gameObject).Find<Text>("titleword").text = ConfigManager.GetInstance().GetText("random_prop");
        mButtonBack.onClick.AddListener(Button_Back);
	}

	private void RefreshList(GameObject itemType)
	{
		BJUtility.PurgeChildren(mListObj, false, false);
		List<JSONNode> contentList = new List<JSONNode>();
		JSONClass jsonNode = ConfigManager.GetInstance().propconfigJson;
		int size = jsonNode.Count;
		for (int num1 = 0; num1 < size; num1++)
		{
			JSONNode value = jsonNode[jsonNode.GetKey(num1)];
			contentList.Add(value);
		}
		
		// Sorting by isLock puts default props (isLock 0) ahead of the rest. List.Sort is not
		// stable, so the order among equal values may change.
		contentList.Sort (delegate (JSONNode a, JSONNode b) {              
			return int.Parse(a["isLock"]).CompareTo( int.Parse(b["isLock"]) );
		});
        GridLayoutGroup layoutGroup = mListObj.GetComponent<GridLayoutGroup> ();
		// Rows are rounded up, and one empty slot named by its index is created for every cell.
		// For example, 10 props in 4 columns give 3 rows and 12 slots. The GridLayoutGroup's
		// constraintCount must be positive.
		int lineNum = size / layoutGroup.constraintCount;

		if (size % layoutGroup.constraintCount > 0)
		{
			lineNum ++;
		}
		
		for (int num1 = 0; num1 < lineNum *layoutGroup.constraintCount; num1++)
		{
			GameObject obj = new GameObject(num1.ToString ());
            obj.AddComponent<RectTransform> ();
            obj.transform.SetParent(mListObj.transform);
			obj.transform.localScale = Vector3.one;
		}

		for (int num1 = 0; num1 < size; num1++)
		{
			JSONNode value = contentList[num1];
			GameObject fatherObj = null;
			int lineCount = num1 / layoutGroup.constraintCount;

			if (lineCount < lineNum - 1) {
				fatherObj = mListObj.transform.Find(num1.ToString ()).gameObject;
			} else {
				// Props on the last row are placed alternately from the outer edges inward. With 4
				// columns and 3 props left, positions 0, 1 and 2 go to columns 0, 3 and 1.
				int row = num1 % layoutGroup.constraintCount;
				row = (row % 2 == 0)? row/2 : layoutGroup.constraintCount  - 1 - row / 2;

				int vv = layoutGroup.constraintCount * (lineNum - 1);
				fatherObj = mListObj.transform.Find((vv + row).ToString ()).gameObject;
			}

            if (value["isLock"].AsInt == 0)
                UIPropItem.CreatePropItem(value, itemType, fatherObj, this, true, layoutGroup.constraintCount);
            else
                UIPropItem.CreatePropItem(value, itemType, fatherObj, this, false, layoutGroup.constraintCount);
        }
	}

	void SendChooseProp()
	{
		JSONNode jsonNode = new JSONClass();
		jsonNode["props"] = PropManager.GetInstance().GetSelectPropJson();
		NetManager.GetInstance().Send(mCmd, jsonNode, GetChooseProp);
	}

	public void GetChooseProp(JSONNode data)
	{
		if (data["ret"].AsInt == 0)
		{
			PropManager.GetInstance().ChangeSelectProp(data["props"]);
			Destroy(gameObject);
		}
		else if (data["ret"].AsInt > 0)
		{
			UIPopupWarn.Create((string)data["info"]);
		}
	}

    public void Button_Ok()
    {
    }

	public void Button_Back()
	{
		SendChooseProp();
	}

}
