/*
 * Holds one map segment's prefab name and origin, and builds two boxes flanking the segment along
 * x. Each box is 100 wide, 200 tall and as deep as the segment.
 */
using UnityEngine;
using SimpleJSON;

public class MapLogicModel {
    private string mPreObjName;
    private Vector3 mPos;
    private float mScaleX;
    private float mScaleZ;
    private Bounds[] mBounds;
    private JSONNode mMapJson;

    public MapLogicModel(JSONNode mapJson, Vector3 oriPos) {
        mMapJson = mapJson;
        mScaleX = mMapJson["scaleX"].AsFloat;
        mScaleZ = mMapJson["scaleZ"].AsFloat;
        mPreObjName = (string)mMapJson["name"];
        mPos = oriPos;

        // Each centre sits half of (width + 100) to either side and half the depth forward. For
        // example, scaleX 300 and scaleZ 400 give centres at x -200 and 200, z 200, so the inner
        // faces meet the segment edges at -150 and 150.
        Vector3 leftPosition = new Vector3(-(mScaleX + 100) / 2, 0, mScaleZ / 2);
        leftPosition += mPos;
        Vector3 rightPosition = new Vector3((mScaleX + 100) / 2, 0, mScaleZ / 2);
        rightPosition += mPos;
        Vector3 size = new Vector3(100, 200, mScaleZ);
        Bounds leftBounds = new Bounds(leftPosition, size);
        Bounds rightBounds = new Bounds(rightPosition, size);
        mBounds = new Bounds[2] { leftBounds, rightBounds };
    }

    public string preObjName {
        get {
            return mPreObjName;
        }
    }

    public Vector3 pos {
        get {
            return mPos;
        }
    }

    public Bounds[] GetBounds() {
        return mBounds;
    }
}
