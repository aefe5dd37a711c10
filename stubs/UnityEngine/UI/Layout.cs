// Stand-in for Unity (UnityEngine.UI scrolling, layout and masking), written for this project from the scripts' calls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    // A finger's drag moves the content with it, as Unity's does (clamped to its ends): the content is as wide and
    // as high as its active children laid side by side (their sizeDelta), the view as this object's sizeDelta.
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        float m_HorizontalNormalizedPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }

        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }

        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalNormalizedPosition; }
            set
            {
                m_HorizontalNormalizedPosition = value;
                if (m_Content != null)
                    m_Content.anchoredPosition = new Vector2(-value * Overflow(0), m_Content.anchoredPosition.y);
            }
        }

        // How far the content reaches past the view along an axis (0 x, 1 y).
        float Overflow(int axis)
        {
            float size = 0f;
            foreach (Transform child in m_Content)
            {
                var rect = child as RectTransform;
                if (child.gameObject.activeSelf)
                    size += rect == null ? 100f : axis == 0 ? rect.sizeDelta.x : rect.sizeDelta.y;
            }
            var view = transform as RectTransform;
            return Mathf.Max(0f, size - (view == null ? 100f : axis == 0 ? view.sizeDelta.x : view.sizeDelta.y));
        }

        public void OnBeginDrag(PointerEventData eventData) { }

        /// <summary>
        /// The content stops at its ends here, with no overshoot and no inertia; Unity's default
        /// Elastic movement lets it pass an end and spring back, and keeps it moving after release.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            if (!IsActive() || m_Content == null)
                return;
            float width = Overflow(0), height = Overflow(1);
            if (m_Horizontal && width > 0f)
                horizontalNormalizedPosition = Mathf.Clamp01(m_HorizontalNormalizedPosition - eventData.delta.x / width);
            if (m_Vertical)
                m_Content.anchoredPosition = new Vector2(m_Content.anchoredPosition.x, Mathf.Clamp(m_Content.anchoredPosition.y + eventData.delta.y, 0f, height));
        }

        public void OnEndDrag(PointerEventData eventData) { }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }
    }

    /// <summary>
    /// Children are not arranged here, whereas Unity's group lays them out in a row, spacing apart.
    /// </summary>
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }

        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }

    /// <summary>
    /// No size is ever set here, whereas Unity's fitter resizes the RectTransform to the content's
    /// min or preferred size.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }

        [SerializeField] FitMode m_HorizontalFit;
        [SerializeField] FitMode m_VerticalFit;

        public FitMode horizontalFit { get { return m_HorizontalFit; } set { m_HorizontalFit = value; } }

        public FitMode verticalFit { get { return m_VerticalFit; } set { m_VerticalFit = value; } }
    }

    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_PreferredHeight = -1;

        public float preferredHeight { get { return m_PreferredHeight; } set { m_PreferredHeight = value; } }
    }

    public class Mask : UIBehaviour { }

    public class GraphicRaycaster : UIBehaviour { }
}
