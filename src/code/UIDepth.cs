/*
 * Lets order be changed at runtime and shifts every child renderer's sortingOrder, inactive ones
 * included, by the change, so relative offsets survive: renderers at 0 and 2 end at 5 and 7 when
 * order goes from 0 to 5.
 */
using UnityEngine;

public class UIDepth : MonoBehaviour {
    #region members
    public int order;

    private int mLastOrder = 0;

    #endregion
    #region method
    void Update () {
        if (mLastOrder == order) {
            return;
        }
        Renderer[] renderers = GetComponentsInChildren<Renderer> (true);
        int change = order - mLastOrder;
        foreach (Renderer r in renderers) {
            r.sortingOrder += change;
        }
        mLastOrder = order;
    }
    #endregion
}
