/*
 * Draws the page dots for a ScrollPage. Awake passes the select and dot templates to the parent
 * through PostPrefab. When the pages start, one select marker and one dot per remaining page are
 * cloned. Each page change moves the marker to the sibling slot of the new page.
 */
using UnityEngine;

public class ScrollLongRectBar : MonoBehaviour
{
    public ScrollPage mScrollPage;

    private GameObject mPreSelect;
    private GameObject mPreDot;

    private int mPageCount = 0;

    private int mSelectIndex = 0;
    private GameObject mSelectItem;

    void Awake()
    {
        mPreSelect = Gow.c(gameObject).Find("select");
        mPreDot = Gow.c(gameObject).Find("dot");

        Gow.c(gameObject.transform.parent.gameObject).PostPrefab(mPreSelect);
        Gow.c(gameObject.transform.parent.gameObject).PostPrefab(mPreDot);

        mScrollPage.OnPageChanged += OnPageChange;
        mScrollPage.OnPageStart += OnPageStart;
    }

    private void OnPageStart(int selectIndex)
    {
        mPageCount = mScrollPage.GetPageCount();
        mSelectIndex = 0;
        //创建小球
        mSelectItem = Tools.createGameObjectTr(mPreSelect, gameObject);
        mSelectItem.SetActive(true);
        // The loop starts at 1 because the marker fills one slot: four pages give one marker and
        // three dots.
        for (int i = 1; i < mPageCount; i++)
        {
            GameObject createObj = Tools.createGameObjectTr(mPreDot, gameObject);
            createObj.SetActive(true);
        }

        OnPageChange(selectIndex);
    }

    private void OnPageChange(int selectIndex)
    {
        if (selectIndex == mSelectIndex)
            return;
        mSelectIndex = selectIndex;
        // The marker's position among its siblings shows which page is current, so with index 2 it
        // sits third in the row.
        mSelectItem.transform.SetSiblingIndex(mSelectIndex);
    }
}
