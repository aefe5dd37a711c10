/*
 * Shows a reward panel for a scanned key, built from the "carAward" config JSON, where the gold
 * and gem rows appear only for positive amounts. Confirming sends "getCarAward" with the stored
 * key. The reply either reports success and adds or refreshes the car, or shows the server's
 * warning; both outcomes close the panel. CarFrame is hidden while the panel exists and shown
 * again when it is destroyed. Use Create, so that InitUI stores the key before OK can be pressed.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class UIScanAward : MonoBehaviour {

    /// <summary>
    /// Scanned key passed to Create; it is sent unchanged in the getCarAward request.
    /// </summary>
    private string KEY = string.Empty;

    #region Callback
    void Start () {
        CarFrame.GetInstance().Show(false);
    }
	
    void OnDestroy () {
        CarFrame.GetInstance().Show(true);
    }
	
    void Update () {
        
    }
    #endregion

    #region 创建UI
    public static UIScanAward Create(string key){
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIScan/UIScanAward");
        UIScanAward script = go.GetComponent<UIScanAward>();
        script.InitUI(key);
        return script;
    }
    #endregion

    #region 初始化
    private void InitUI(string key){
        KEY = key;

        JSONClass data = JSONNode.Parse(ConfigManager.GetInstance().GetConfigValues("carAward")) as JSONClass;
        // Both rows start hidden, so an amount of zero, a negative amount or a missing entry
        // leaves its row invisible.
        Gow.c(gameObject).Find("gold").SetActive(false);
        Gow.c(gameObject).Find("gem").SetActive(false);

        if (data["gold"].AsInt > 0) {
            Gow.c(gameObject).Find("gold").SetActive(true);
            Gow.c(gameObject).Find<Text>("gold_num").text = data["gold"];
        }
        if (data["gem"].AsInt > 0) {
            Gow.c(gameObject).Find("gem").SetActive(true);
            Gow.c(gameObject).Find<Text>("gem_num").text = data["gem"];
        }

        Button btn = Gow.c(gameObject).Find<Button>("Button_Ok");
        btn.onClick.AddListener(Button_OK);
        Gow.c(gameObject).Find<Button>("Button_No").onClick.AddListener(Button_Back);
    }
    #endregion

    #region 网络通信
    private void Send_GetCarAward(){
        string str = "getCarAward";
        JSONClass jb = new JSONClass();
        jb["key"] = KEY;
        NetManager.GetInstance().Send(str, jb, GetCarAward);
    }

    public void GetCarAward (JSONNode data){
        // A negative ret matches neither branch, so nothing happens and the panel stays open.
        if(data["ret"].AsInt == 0){
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
            CarManager.GetInstance().AddOrRefreshCar(data["car"]);
            Button_Back();
        }else if(data["ret"].AsInt > 0){
            UIPopupWarn.Create(data["info"], null, null);
            Button_Back();
        }
    }
    #endregion

    #region 点击事件
    public void Button_OK(){
        Send_GetCarAward();
    }

    public void Button_Back(){
        GameObject.Destroy(gameObject);
    }
    #endregion
}
