/*
 * Editor component for an area: RefreshConfig resolves its type id against the prop config and
 * caches that row's text and speeds for display, and GetEditNode serialises the name, ids,
 * position and the z offset of its "end" child.
 */
using SimpleJSON;
using UnityEngine;

public class AreaEditModel : MonoBehaviour
{
    public string dd = "以下只是显示";
    public int id;
    public string preObjName;

    public bool 沼泽深坑;

    public GameObject showObj;
    public GameObject endObj;
    
    public string info;
    public float  speed_z;
    public float  speed_x;
    
    public void RefreshConfig()
    {
        if (!ConfigManager.GetInstance().IsInit())
        {
            ConfigManager.GetInstance().Init();
        }
        // The name defaults to the GameObject's name passed through Tools.NameReset and trimmed,
        // and only while it is empty.
        if (string.IsNullOrEmpty(preObjName)) preObjName = Tools.NameReset(gameObject.name).Trim();
        if (endObj == null) endObj = this.transform.Find("end").gameObject;

        var json = ConfigManager.GetInstance().GetPropConfig(id);
        // An id with no prop config row is reset to AreaTypeParam.空 and looked up again; if that
        // also fails, the cached fields keep their old values.
        if (json == null)
        {
            id = (int)AreaTypeParam.空;
            json = ConfigManager.GetInstance().GetPropConfig(id);
        }
        if (json != null)
        {
            info = json.ToString();
            speed_x = json["左右速度"].AsFloat;
            speed_z = json["前进速度比"].AsFloat;
        }
    }

    public JSONNode GetEditNode(int areaId)
    {
        if (endObj == null) endObj = this.transform.Find("end").gameObject;
        JSONNode jsonNode = new JSONClass();
        jsonNode["name"] = new JSONData(preObjName);
        jsonNode["id"] = new JSONData(areaId);
        // "id" is the caller's area index, while "type" is the config id settled in RefreshConfig.
        jsonNode["type"] = new JSONData(id);
        jsonNode["p"] = JsonUtility.GetVecJson(transform.position);
        // Local z of the "end" child is the offset from this object to the area's end along z.
        jsonNode["rangeZ"] = new JSONData(endObj.transform.localPosition.z);
        return jsonNode;
    }
}
