/*
 * Runs the AR car-scanning screen. InitUI wires the buttons and spawns the gameScan object, whose
 * EasyArBuilder reports each recognised target to CallBack. A result that parses as an integer
 * becomes carId. In change mode the id goes through two server calls in order, car_check and then
 * car_select; otherwise the screen closes and opens a demo of that car. Failed steps show popups
 * whose buttons restart scanning. OutScan destroys the scanner and this UI and re-enables
 * CarFrame, which Start hid.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;

public class UIScanCar : MonoBehaviour {
    private GameObject cameraScan;
    private int scanState;
    private string KEY = string.Empty;

    private bool mIsChange;
    /// <summary>
    /// Car id parsed from the last scan; int.TryParse leaves it 0 when the text is not a number.
    /// </summary>
    private int carId;

    #region Callback
    void Start () {
        CarFrame.GetInstance().gameObject.SetActive(false);
    }

    void Update () {

    }
    #endregion

    #region 创建UI
    public static UIScanCar Create( bool isChange = true){
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIScan/UIScanCarNew");
        UIScanCar script = go.GetComponent<UIScanCar>();
        script.InitUI(isChange);
        return script;
    }
    #endregion

    #region 初始化
    public void InitUI(bool isChang){
        mIsChange = isChang;

        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
        Gow.c(gameObject).Find<Button>("Button_Code").onClick.AddListener(BarCode);
        Gow.c(gameObject).Find<Button>("Button_Buy").onClick.AddListener(ButtonBuy);
        Gow.c(gameObject).Find<Button>("Url").onClick.AddListener(ButtonUrl);

        Gow.c(gameObject).Find<Button>("Button_Car").interactable = false;
        // In change mode the code, car and buy buttons are hidden, leaving only back and the link.
        Gow.c(gameObject).Find("Button_Code").SetActive(!mIsChange);
        Gow.c(gameObject).Find("Button_Car").SetActive(!mIsChange);
        Gow.c(gameObject).Find("Button_Buy").SetActive(!mIsChange);

        Gow.c(gameObject).Find<Text>("urlText").text = ConfigManager.GetInstance().GetText("url_scan_car");

        if(BundleManager.CheckCtrlBundle("buyCar")){
            Gow.c(gameObject).Find ("Button_Buy").SetActive (false);
        }

        if(BundleManager.CheckCtrlBundle("scanCode")){
            Gow.c(gameObject).Find ("Button_Code").SetActive (false);
        }

        cameraScan = Tools.createGameObject("UI/UIScan/gameScan");
        cameraScan.GetComponent<EasyArBuilder>().callBack=CallBack;
        // Children are addressed by name, starting at "1": with childCount 4, the children "1",
        // "2" and "3" are enabled and shown.
        for(int i=1;i<cameraScan.transform.Find("car").childCount;i++){
            cameraScan.transform.Find ("car/"+i.ToString()).gameObject.SetActive (true);
            cameraScan.transform.Find ("car/"+i.ToString()).GetComponent<MeshRenderer>().enabled = true;
        }

        if(!Application.HasUserAuthorization(UserAuthorization.WebCam)){
            UIAndroidCameraWarn.Create();
        }
    }
    #endregion

    #region 监听
    public void CallBack(string text){
        // Text that is not an integer restarts scanning and does not touch the server.
        if (!int.TryParse(text, out carId)) {
            OpenScan();
            return;
        }
        CarControl ();
    }
    #endregion


    #region 玩车流程
    private void CarControl(){
        if(mIsChange){
            SendJudgeCar();
        }else{
            OutScan();
            UIShowDemo.Create(carId, null);
        }
    }
    #endregion

    #region 校验和选择车辆
    private void SendJudgeCar(){
        string str = "car_check";
        JSONClass jb = new JSONClass();
        jb["carId"] = carId.ToString();
        NetManager.GetInstance().Send(str, jb, GetJudgeCar);
    }

    public void GetJudgeCar(JSONNode data){
        if(data["ret"].AsInt == 0){
            SendChooseCar();
        }else if(data["ret"].AsInt > 0){
            // The message is looked up by ret, e.g. ret 1005 reads "net_1005", and either choice
            // resumes scanning; a negative ret is ignored.
            UIPopupIf.Create(ConfigManager.GetInstance().GetText("net_"+data["ret"]),OpenScan,OpenScan);
        }
    }

    private void SendChooseCar(){
        string str = "car_select";
        JSONClass jb = new JSONClass();
        jb["carId"] = carId.ToString();
        NetManager.GetInstance().Send(str, jb, GetChooseCar);
    }

    public void GetChooseCar(JSONNode data){
        if(data["ret"].AsInt == 0){
            // The selected car is recorded locally only after the server has accepted the
            // selection.
            GameData.GetInstance().jsonBuildData["carId"] = carId.ToString();
            UIPopupIf.Create(ConfigManager.GetInstance().GetText("button_playing"),OutScan,OutScan);
        }else{
            UIPopupIf.Create(data["info"], OpenScan, OpenScan);
        }
    }
    #endregion

    private void OpenScan(){
        cameraScan.GetComponent<EasyArBuilder>().OpenScan();
    }

    private void OutScan(){
        // The scanner is a separate object from this UI, so it must be destroyed explicitly as
        // well.
        Destroy(cameraScan);
        Destroy(gameObject);
        CarFrame.GetInstance().gameObject.SetActive(true);
    }

    #region 点击事件
    public void ButtonBuy(){
        OutScan();
        UIShop.CreateShop(ShopType.car);
    }

    public void ButtonUrl(){
        Application.OpenURL(ConfigManager.GetInstance().GetText("url_scan_car"));
    }

    public void ButtonBack(){
        OutScan();
    }

    private void BarCode(){
        StartCoroutine("ButtonScanCode");
    }


    /// <summary>
    /// The scanner is destroyed and the code button disabled at once, which blocks repeat presses
    /// during the one-second wait. After the wait this UI and the wait overlay are removed,
    /// CarFrame is restored and the key scanner opens.
    /// </summary>
    public IEnumerator ButtonScanCode(){
        Destroy(cameraScan);
        GameObject wait = UIWait.Create(true);
        Gow.c(gameObject).Find<Button>("Button_Code").interactable = false;

        yield return new WaitForSeconds(1f);

        Destroy(gameObject);
        if(wait != null) {
            Destroy(wait);
        }
        CarFrame.GetInstance().gameObject.SetActive(true);
        UIScanKeyNew.Create();
    }
    #endregion
}
