// The game's own UIWrapScrollList, written from its callers: a list under a ScrollRect that makes its rows from a template and has the screen fill each row by index.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.UI
{
    public class UIWrapScrollList : MonoBehaviour
    {
        public delegate void OnItemRender(int index, Transform child);

        /// <summary>
        /// Called for each row index 0 to count - 1 on every refresh, with that row's transform to
        /// fill.
        /// </summary>
        public OnItemRender onItemRender;

        //行高，0 时用模板的高
        public float itemHeight = 0;

        private GameObject mItem;
        private int mChildCount;
        private bool mIsDirty = false;
        //按行号复用的行
        private List<Transform> mChildren = new List<Transform>();

        //模板：隐藏起来，每行复制一个
        public void SetItem(GameObject item)
        {
            // Another template destroys every existing row so all are rebuilt from it; passing the
            // same template keeps the rows.
            if (mItem != item)
            {
                foreach (Transform child in mChildren)
                {
                    Destroy(child.gameObject);
                }
                mChildren.Clear();
            }
            mItem = item;
            mItem.SetActive(false);
            mIsDirty = true;
        }

        //resetPos: 回到列表顶部
        public void SetChildCount(int count, bool resetPos)
        {
            mChildCount = count;
            mIsDirty = true;
            if (resetPos)
            {
                GetContent().localPosition = Vector3.zero;
            }
        }

        //调用方先 SetChildCount、SetItem 再设 onItemRender，所以在帧末刷新
        void LateUpdate()
        {
            // The dirty flag stays set until both the template and the callback exist, so a count
            // set early is still drawn later.
            if (!mIsDirty || mItem == null || onItemRender == null)
            {
                return;
            }
            mIsDirty = false;

            Transform content = GetContent();
            RectTransform itemRect = mItem.GetComponent<RectTransform>();
            // With itemHeight 0 and a template 80 high, rows sit at y 0, -80, -160; with
            // itemHeight 0 and no RectTransform the height is 0 and all rows share one spot.
            float height = itemHeight > 0 || itemRect == null ? itemHeight : itemRect.sizeDelta.y;
            for (int i = 0; i < mChildCount; i++)
            {
                if (i >= mChildren.Count)
                {
                    // Rows are only added when the count outgrows them; false keeps the template's
                    // local layout under content instead of its world position.
                    GameObject go = Instantiate(mItem, content, false);
                    go.name = mItem.name + i;
                    mChildren.Add(go.transform);
                }
                Transform child = mChildren[i];
                child.localPosition = new Vector3(0, -i * height, 0);
                onItemRender(i, child);
            }
            // Rows past the count are hidden rather than destroyed, so a later larger count reuses
            // them.
            for (int i = mChildCount; i < mChildren.Count; i++)
            {
                mChildren[i].gameObject.SetActive(false);
            }
        }

        private Transform GetContent()
        {
            // Without a ScrollRect or its content, rows go directly under this object.
            ScrollRect scrollRect = GetComponent<ScrollRect>();
            if (scrollRect != null && scrollRect.content != null)
            {
                return scrollRect.content;
            }
            return transform;
        }
    }
}
