/*
 * Every frame, keeps this object's sorting in step with the nearest parent UIComponent's curOrder
 * plus offsetOrder. Changes are applied as a delta from the last applied value.
 */
using UnityEngine;

public class UICanvasOrder : MonoBehaviour
{
    private UIComponent targetUIComponent;
    public int offsetOrder;
    /// <summary>
    /// Last applied order, starting at 0, so the first frame adds the whole curOrder + offsetOrder
    /// on top of the existing orders.
    /// </summary>
    public int mLastTargerOrder;
    public bool isUI = true;
	// Update is called once per frame
	void Update () {
	    Refresh();
	}

    void Refresh()
    {
        if (targetUIComponent == null)
        {
            // The parent is cached after the first successful lookup and searched again each frame
            // while none is found.
            targetUIComponent = gameObject.GetComponentInParent<UIComponent>();
        }
        if (targetUIComponent == null)
        {
            return;
        }
        int newOrder = targetUIComponent.curOrder + offsetOrder;
        if(mLastTargerOrder != newOrder)
        {
            int deltaOrder = newOrder - mLastTargerOrder;
            if (isUI)
            {
                // UI 一般一个UI包含了很多个Sort， 每次相对修改
                Canvas canvas = GetComponent<Canvas>();
                if (canvas == null)
                {
                    canvas = gameObject.AddComponent<Canvas>();
                }
                canvas.overrideSorting = true;
                canvas.sortingOrder += deltaOrder;
            }
            else
            {
                Renderer[] renders = GetComponentsInChildren<Renderer>(true);
                foreach (Renderer r in renders)
                {
                    // Example: an order of 3005 with a delta of 10 first drops to 5, then ends at
                    // 15.
                    if (r.sortingOrder >= 3000)
                    {
                        // 超过3000的都是UI
                        r.sortingOrder -= 3000;
                    }
                    r.sortingOrder += deltaOrder;
                }
            }
           
            mLastTargerOrder = newOrder;
        }
    }
}
