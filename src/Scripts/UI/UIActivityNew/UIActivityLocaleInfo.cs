/*
 * Shows the info window for an activity room sent by the server. InitUI stores the "activity" node
 * in GameData.jsonCurActData, adds the room id and key to it, shows the name and info text, and
 * wires the buttons. Ready closes this window and opens UIBuildSoloActivity.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class UIActivityLocaleInfo : MonoBehaviour {
    private JSONNode activityData;
    private int roomId;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public static UIActivityLocaleInfo Create(JSONNode data) {
        GameObject ga = UIManager.GetInstance().CreateUI("UI/UIActivity/UIActivityLocaleInfo");
        UIActivityLocaleInfo dialog = ga.GetComponent<UIActivityLocaleInfo>();
        dialog.InitUI(data);
        return dialog;
    }

    private void InitUI(JSONNode data) {
        activityData = data["activity"];
        GameData.GetInstance().jsonCurActData = activityData;
        // The room id and key are added to the stored node, so code reading jsonCurActData finds
        // them together with the activity fields.
        GameData.GetInstance().jsonCurActData["room_id"] = data["room_id"];
        GameData.GetInstance().jsonCurActData["key"] = data["key"];
        roomId = data["room_id"].AsInt;
        Gow.c(gameObject).Find<Text>("name").text = activityData["name"];
        // Literal "\n" sequences in the info text become line breaks.
        Gow.c(gameObject).Find<Text>("info").text = ((string)activityData["info"]).Replace("\\n", "\n");
        Debug.Log("活动房间号：" + roomId);
        Gow.c(gameObject).Find<Button>("Button_ready").onClick.AddListener(Button_Ready);
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(Button_back);
    }

    public void Button_Ready() {
        // This window is destroyed before the next one is created.
        Destroy(gameObject);
        UIBuildSoloActivity.Create();//创建位置
    }

    public void Button_back() {
        Destroy(gameObject);
    }
}
