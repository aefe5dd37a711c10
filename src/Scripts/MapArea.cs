/*
 * Describes one prop area on the map. Its config comes from ConfigManager by the node's type, and
 * it spans rangeZ upward from a start taken from oriPos.z. CompareTo orders areas by that start,
 * so sorting puts them in ascending order.
 */
using UnityEngine;
using SimpleJSON;

public class MapArea : System.IComparable{
    private JSONNode mAreaConfig;
    private JSONNode mAreaMapNode;
    private float mY;
    private float mRange;

    public MapArea(JSONNode mapNode, Vector3 oriPos) {
        int type = mapNode["type"].AsInt;
        mAreaConfig = ConfigManager.GetInstance().GetPropConfig(type);
        mAreaMapNode = mapNode;
        mY = oriPos.z;
        mRange = mapNode["rangeZ"].AsFloat;
    }

    public float y {
        get {
            return mY;
        }
    }

    public JSONNode config {
        get {
            return mAreaConfig;
        }
    }

    public JSONNode areaMapNode
    {
        get
        {
            return mAreaMapNode;
        }
    }

    /// <summary>
    /// True only strictly inside the span, tested against pos.y; for example, start 10 with range 5
    /// accepts 12 but not 10 or 15.
    /// </summary>
    public bool IsInsect(Vector3 pos) {
        return pos.y > mY && pos.y < mY + mRange;
    }

    /// <summary>
    /// The argument is cast to MapArea, so it must be a MapArea.
    /// </summary>
    public int CompareTo(object obj) {
        MapArea other = (MapArea)obj;
        if (mY > other.mY) {
            return 1;
        } else if (mY < other.mY) {
            return -1;
        } else {
            return 0;
        }
    }
}
