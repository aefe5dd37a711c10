/*
 * Map-level settings object that is held at an identity local transform in the editor; GetNode
 * writes the wall width and, when they are found, the world z of the StartLine and FinishLine
 * objects.
 */
using SimpleJSON;
using UnityEngine;

[ExecuteInEditMode]
public class MapDataModel : MonoBehaviour {

    public float mapItemScaleX = 18f;
    public float mapItemScaleZ = 100f;

    private void OnGUI()
    {
        // OnGUI runs on every GUI event, in edit mode as well because of ExecuteInEditMode, so any
        // manual move, rotation or scale is undone straight away.
        transform.localPosition = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
        transform.localScale = new Vector3(1, 1, 1);
    }

    public JSONNode GetNode()
    {
        JSONNode jsonNode = new JSONClass();
        jsonNode["wallX"] = new JSONData(mapItemScaleX);
        GameObject finishLine = Gow.GetBaseGo(gameObject).Find("FinishLine");
        // Both lines are optional; a missing one just leaves its key out.
        if (finishLine != null)
        {
            jsonNode["finishLine"] = new JSONData(finishLine.transform.position.z);
        }
        GameObject startLine = Gow.GetBaseGo(gameObject).Find("StartLine");
        if (startLine != null)
        {
            jsonNode["startLine"] = new JSONData(startLine.transform.position.z);
        }
        return jsonNode;
    }
}
