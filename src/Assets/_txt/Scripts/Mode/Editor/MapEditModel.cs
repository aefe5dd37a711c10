/*
 * Map piece component: Build reads scale and name from a map JSON entry and works out wall
 * placement around this object, and GetEditNode writes the name and position back.
 */
using SimpleJSON;
using UnityEngine;

public class MapEditModel : MonoBehaviour
{
	public float scaleX = 20;
    public float scaleZ= 100;
    public string preObjName;

    public bool isSpecialScaleWall;

    private JSONNode mMapJson;
    private float mScaleX;
	private float mScaleZ;
    private Bounds[] mBounds;

    private bool mIsCreate;

    public bool isCreate
    {
        get { return mIsCreate; }
        set { mIsCreate = value; }
    }

	public void Build(JSONNode mapJson)
    {
        mMapJson = mapJson;
        mScaleX = mMapJson["scaleX"].AsFloat;
        mScaleZ = mMapJson["scaleZ"].AsFloat;
        // The name comes from the JSON here; GetEditNode falls back to the GameObject name only
        // when it is still empty.
        preObjName = (string)mMapJson["name"];

		//计算边界；
		var curPos = transform.position;
		// Walls sit 50 beyond each half-width and are 100 thick; e.g. scaleX 20 puts the right
		// wall centre at x -60 and the left at 60, both at z scaleZ/2, offset from this object.
		var rightWall = new Vector3 (-(mScaleX + 100)/2, 0, mScaleZ / 2);
		rightWall += curPos;

		var leftWall = new Vector3 ((mScaleX + 100)/2, 0, mScaleZ / 2);
		leftWall += curPos;

		var veticalWallSize = new Vector3 (100, 200, mScaleZ);
    }

    public JSONNode GetEditNode()
    {
        JSONNode jsonNode = new JSONClass();
        if (string.IsNullOrEmpty(preObjName)) preObjName = Tools.NameReset(gameObject.name).Trim();
        jsonNode["name"] = new JSONData(preObjName);
        jsonNode["p"] = JsonUtility.GetVecJson(transform.position);
        return jsonNode;
    }
}
