/*
 * Snaps a horizontal ScrollRect to pages. Each active child of the content gets an evenly spaced
 * normalized position from 0 to 1. When no drag is in progress, Update eases the scroll toward the
 * current page's position. DelayStart waits two frames, builds the page list and fires
 * OnPageStart. After that, SetPageIndex and the release of a drag change the page and fire
 * OnPageChanged.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class ScrollPage : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public float smooting = 10f;//动画的速度
    public float duration = 0.5f;
    /// <summary>
    /// A release must be more than this far, in normalized units, from the current page's position
    /// to move one page.
    /// </summary>
    public float minMoveOffset = 0.05f;//拖拽回去时获取移动所在的偏移
    List<float> mPages = new List<float>();
    private ScrollRect mRect;
    private int mCurrentPageIndex = 0;//默认到第几页
    private float mTargethorizontal = 0;//页数滑动比例0-1
    private bool mIsDrag = false;//是否拖拽

    public SystemDelegate.IntDelegate OnPageChanged;
    public SystemDelegate.IntDelegate OnPageStart;

    bool mIsStart = false;

    void Start()
    {
        mRect = transform.GetComponent<ScrollRect>();
        StartCoroutine(DelayStart());
    }

    private IEnumerator DelayStart()
    {
        // Waiting two frames gives the content's children time to be placed before they are
        // counted.
        yield return 1;
        yield return 1;
        mIsStart = true;
        UpdatePages();
        if (mCurrentPageIndex != 0)
        {
            mTargethorizontal = mPages[mCurrentPageIndex];
        }

        if (OnPageStart != null)
        {
            OnPageStart(mCurrentPageIndex);
        }
    }

    public void SetPageIndex(int pageIndex) {
        // The index is stored even before start, so DelayStart can scroll to it; clamping waits
        // until pages exist.
        mCurrentPageIndex = pageIndex;
        //方法可能会提前调用
        if (mIsStart == false)
        { 
            return;
        }

        // Clamped to the valid range, so 5 with three pages becomes 2 and -1 becomes 0.
        mCurrentPageIndex = Mathf.Min(mPages.Count - 1, mCurrentPageIndex);
        mCurrentPageIndex = Mathf.Max(0, mCurrentPageIndex);

        if (OnPageChanged != null)
        {
            OnPageChanged(mCurrentPageIndex);
        }
        mTargethorizontal = mPages[mCurrentPageIndex];
    }

    void Update()
    {
        if (mIsStart) {
            UpdatePages();
        }
        // The Count check keeps the easing from running before any page position has been
        // computed.
        if (mIsDrag == false&&mPages.Count>0)
        {
            // Each frame closes deltaTime * smooting of the gap: at 60 fps and 10, about a sixth,
            // so the position approaches the target without necessarily reaching it exactly.
            mRect.horizontalNormalizedPosition = Mathf.Lerp(mRect.horizontalNormalizedPosition, mTargethorizontal, Time.deltaTime * smooting);
        }
    }

    public int GetPageCount() {
        return mPages.Count;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        mIsDrag = true;
    }

    public int GetSelectIndex()
    {
        return mCurrentPageIndex;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        mIsDrag = false;

        float posX = mRect.horizontalNormalizedPosition;
        // Example: pages 0, 0.5 and 1 at index 1, released at 0.6, give -0.1. That exceeds 0.05,
        // so the index becomes 2. A release moves at most one page, however far the drag went.
        float offerVal = mPages[mCurrentPageIndex] - posX;
        int tempSelectIndex = mCurrentPageIndex;
        if (Mathf.Abs(offerVal) > minMoveOffset)
        {
            if (offerVal < 0)
            {
                mCurrentPageIndex += 1;
            }
            else
            {
                mCurrentPageIndex -= 1;
            }
            Debug.Log("switch to " + mCurrentPageIndex);
            mCurrentPageIndex = Mathf.Min(mPages.Count - 1, mCurrentPageIndex);
            mCurrentPageIndex = Mathf.Max(0, mCurrentPageIndex);
            if (tempSelectIndex != mCurrentPageIndex)
            {
                if (OnPageChanged != null) {
                    OnPageChanged(mCurrentPageIndex);
                }
                mTargethorizontal = mPages[mCurrentPageIndex];
            }
        }
    }

    private void UpdatePages()
    {
        mRect = transform.GetComponent<ScrollRect>();
        int pageCount = mRect.content.childCount;
        int activePageCount = 0;
        for (int i = 0; i < pageCount; i++)
        {
            if (mRect.content.GetChild(i).gameObject.activeSelf)
            {
                activePageCount++;
            }
        }
        pageCount = activePageCount;
        // With no active children, the old list is kept. Otherwise the list is rebuilt only when
        // the count changes: three pages give 0, 0.5 and 1.
        if (mPages.Count != pageCount && pageCount != 0)
        {
            mPages.Clear();
            for (int i = 0; i < pageCount; i++)
            {
                float page = 0;
                // A single page sits at 0, which avoids dividing by zero.
                if (pageCount != 1)
                {
                    page = ((float)i) / ((float)pageCount - 1);
                }
                mPages.Add(page);
            }
        }
    }

    public GameObject GetItem(int index) {
        mRect = transform.GetComponent<ScrollRect>();
        // The index counts inactive children too, so it can differ from a page index when some
        // pages are hidden.
        return mRect.content.GetChild(index).gameObject;
    }
}
