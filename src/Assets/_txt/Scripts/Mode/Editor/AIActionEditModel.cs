/*
 * Editor component that holds a list of AI action entries for one placed object, fills them from
 * the AI action config, can seed a random starting list, and writes the object's position, actions
 * and box collider out as JSON. RandomPreAction sets only ids, so action and turn fields stay at
 * their defaults until RefreshConfig looks them up. GetEditNode serialises whatever the array
 * holds and reads a BoxCollider, which RefreshConfig adds when absent.
 */
using System;
using SimpleJSON;
using UnityEngine;
using Random = UnityEngine.Random;

public class AIActionEditModel : MonoBehaviour
{
    [Serializable]
    public struct AIEditModleItem
    {
        public bool 自定义;
        public int id;
        public AIActionType action;
        public float turnSpeed;
        public float stillTurn;
    }

    [Header("turnSpeed 负：左转，正：右转")]
    public AIEditModleItem[] aiEditItems = new AIEditModleItem[0];

    public void RefreshConfig()
    {
        // Initialise ConfigManager on demand so the config lookups below have data.
        if (!ConfigManager.GetInstance().IsInit())
        {
            ConfigManager.GetInstance().Init();
        }

        for (var i = 0; i < aiEditItems.Length; i++)
        {
            // Passed by ref because the items are structs; a copy would be updated and then
            // discarded.
            RefreshItem(ref aiEditItems[i]);
        }

        if (GetComponent<BoxCollider>() == null)
        {
            var boxCollider = gameObject.AddComponent<BoxCollider>();
            // Default collider is 5 wide and deep and 14 tall, centred 6 up, so it spans local y
            // from -1 to 13.
            boxCollider.size = new Vector3(5, 14, 5);
            boxCollider.center = new Vector3(0, 6, 0);
        }
    }

    private void RefreshItem(ref AIEditModleItem item)
    {
        if (item.自定义)
        {
            // Entries with 自定义 get id 0 and keep their own action, turnSpeed and stillTurn.
            item.id = 0;
            return;
        }
        var json = ConfigManager.GetInstance().GetAIActionConfig(item.id);
        if (json != null)
        {
            // The config stores the action as its enum name, which is parsed back into
            // AIActionType; a name with no matching member throws.
            item.action = (AIActionType)Enum.Parse(typeof(AIActionType), json["action"].Value);
            item.turnSpeed = json["turnSpeed"].AsFloat;
            item.stillTurn = json["stillTurn"].AsInt;
        }
        else
        {
            // With no config row for the id, fall back to the 拐弯_10500 entry and load it by
            // recursing.
            item.id = (int)AITypePram.拐弯_10500;
            RefreshItem(ref item);
        }
    }

    public void RandomPreAction()
    {
        var actionList = ConfigManager.GetInstance().GetAIActionKeys();
        // Array length comes from 随机初始化内容数量; the first two slots are fixed turn entries and slots
        // 2 and 3 get random config keys.
        aiEditItems = new AIEditModleItem[(int)AITypePram.随机初始化内容数量];
        aiEditItems[0].id = (int)AITypePram.拐弯_10500;
        aiEditItems[1].id = (int)AITypePram.拐弯_10501;

        // Integer Random.Range excludes its upper bound, so indices 2 to Count-1 are drawn and the
        // keys at 0 and 1 are never picked.
        var first = Random.Range(2, actionList.Count);
        var second = Random.Range(2, actionList.Count);

        // On a clash the second index moves up one, or down one when that would run past the end;
        // e.g. Count 6 with both at 5 gives second 4.
        if (second == first)
        {
            second = first + 1;
            if (second >= actionList.Count)
            {
                second = first - 1;
            }
        }

        aiEditItems[2].id = actionList[first];
        aiEditItems[3].id = actionList[second];
    }

    public JSONNode GetEditNode(int id)
    {
        JSONNode jsonNode = new JSONClass();
        jsonNode["id"] = new JSONData(id);
        jsonNode["p"] = JsonUtility.GetVecJson(transform.position);
        var actionJson = new JSONArray();
        Debug.LogWarning("count is " + aiEditItems.Length);
        for (var i = 0; i < aiEditItems.Length; i++)
        {
            var item = aiEditItems[i];
            var json = new JSONArray();
            json.Add(new JSONData((int)(item.action)));
            // Each action becomes [action] or, when stillTurn is positive, [action, turnSpeed,
            // stillTurn]; e.g. action 3, turnSpeed -2, stillTurn 1 writes [3,-2,1].
            if (item.stillTurn > 0)
            {
                json.Add(new JSONData(item.turnSpeed));
                json.Add(new JSONData(item.stillTurn));
            }
            actionJson.Add(json);
        }
        jsonNode["action"] = actionJson;
        var boxCollider = GetComponent<BoxCollider>();
        // The collider is written as six numbers: center x, y, z, then size x, y, z.
        var col = new JSONArray();
        col[0] = new JSONData(boxCollider.center.x);
        col[1] = new JSONData(boxCollider.center.y);
        col[2] = new JSONData(boxCollider.center.z);
        col[3] = new JSONData(boxCollider.size.x);
        col[4] = new JSONData(boxCollider.size.y);
        col[5] = new JSONData(boxCollider.size.z);
        jsonNode["collider"] = col;
        return jsonNode;
    }
}
