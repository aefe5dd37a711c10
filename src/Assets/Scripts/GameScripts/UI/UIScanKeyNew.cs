/*
 * Runs the barcode key-scanning screen. InitUI adds a ContinuousDemo to the shared UI camera,
 * points it at this UI's RawImage and sets its callback to CallBack. Each decoded text stops the
 * scanner and is sorted by shape. A 14- or 15-character text is a key: it goes to scan_login in
 * login mode, otherwise to carkey_check. Text with three '|'-separated parts is an activity room
 * code. Successful replies move on to another screen. Failures show popups whose buttons reopen
 * scanning after two seconds. OutScan removes the camera component and this UI and restores
 * CarFrame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.UI;


public class UIScanKeyNew : MonoBehaviour {

    private Camera mUICametra;
    private bool mIsLogin;
    private ContinuousDemo mBarcodeScanner;
    private string KEY = string.Empty;

    private string errorKey;

    #region Callback
    void Awake(){
        // Generic error text for codes that fit no known shape or draw an unexpected reply.
        errorKey = ConfigManager.GetInstance().GetText("net_1001");

    }
    // Use this for initialization
    void Start () {
        // CarFrame may not exist yet, for example when scanning is used for login, so it is
        // checked first.
        if(CarFrame.GetInstance() != null){
            CarFrame.GetInstance().gameObject.SetActive(false);
        }
    }
	
    void OnDestroy () {

    }
    // Update is called once per frame
    void Update () {
        
    }
    #endregion

    #region 创建UI
    public static UIScanKeyNew Create(bool isLogin = false){
        GameObject go = UIManager.GetInstance().CreateUI("UI/UIScan/UIScanKey");
        UIScanKeyNew script = go.GetComponent<UIScanKeyNew>();
        script.InitUI(isLogin);
        return script;
    }
    #endregion

    #region 初始化
    private void InitUI(bool isLogin){
        mIsLogin  = isLogin;

        Gow.c(gameObject).Find("button").SetActive (!isLogin);
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);
        Gow.c(gameObject).Find<Button>("Button_Car").onClick.AddListener(ButtonScanCar);
        Gow.c(gameObject).Find<Button>("Button_Buy").onClick.AddListener(ButtonBuy);
        Gow.c(gameObject).Find<Button>("Button_Code").interactable = false;

        if(BundleManager.CheckCtrlBundle("buyCar")){
            Gow.c(gameObject).Find ("Button_Buy").SetActive (false);
        }
        Gow.c(gameObject).Find ("Button_Code").SetActive(!BundleManager.CheckCtrlBundle("scanCode"));


        mUICametra = UIManager.GetInstance().cameraUI;
        // The component is added to the shared camera rather than to this UI, so OutScan has to
        // remove it by name.
        mUICametra.gameObject.AddComponent<ContinuousDemo>();
        mBarcodeScanner = mUICametra.GetComponent<ContinuousDemo>();
        mBarcodeScanner.Image = Gow.c(gameObject).Find<RawImage>("RawImage");
        mBarcodeScanner.callback = CallBack;
        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("2"));
        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("logo"));

        // When scanCode is controlled, the code button is hidden and the screen hands off straight
        // to the car scanner.
        if(BundleManager.CheckCtrlBundle("scanCode")){
            ButtonScanCar();
        }
    }
    #endregion

    #region 监听事件
    public void CallBack(string text){
        StopScan ();
        KEY = text;
        KeyTypeJudge();
    }
    #endregion

    #region Key类型判定
    private void KeyTypeJudge(){
        // The length test runs first: "12345678901234" (14 chars) is a key, while "a|b|c" splits
        // into 3 parts and is treated as a room code.
        if(KEY.Length == 14 || KEY.Length == 15){
            if(mIsLogin){
                ScanLogin();
            }else{
                SendJudgeKey();
            }
        }
        else if(KEY.Split('|').Length == 3){
            Send_ActivityScanRoom(KEY);
        }else{
            UIPopupIf.Create(errorKey, OpenScan, OpenScan);
        }
    }
    #endregion

    private void StopScan(){
        mBarcodeScanner.StopScan();
    }

    private void OutScan(){
        // CarFrame is restored even when no scanner was set up.
        if(mBarcodeScanner != null){
            mBarcodeScanner.ClickBack();
            Destroy(gameObject);
            Destroy(mUICametra.GetComponent("ContinuousDemo"));
        }
        if(CarFrame.GetInstance() != null){
            CarFrame.GetInstance().gameObject.SetActive(true);
        }
    }

    private void OpenScan(){
        // Scanning reopens only if it is currently closed, and only after a two-second delay.
        if(!mBarcodeScanner.openScan){
            StartCoroutine( DelayTime(2) );
        }
    }

    IEnumerator DelayTime(float time){
        yield return new WaitForSeconds(time);
        mBarcodeScanner.OpenScan();
    }

    #region 网络通信
    private void ScanLogin(){
        string str = "scan_login";
        JSONClass jb = new JSONClass();
        jb["key"] = KEY;
        // Built as a NetCommand so that serverType can be set, which the other requests here do
        // not do.
        NetCommand cmd = new NetCommand(str,jb,LoginResult);
        cmd.serverType = 1; 
        NetManager.GetInstance().Send(cmd);
    }

    private void LoginResult(JSONNode data){
        if(data["ret"].AsInt == 0){
            LoginManager.GetInstance().DratarelLogin(data["accountId"]);
            OutScan();
        }else if(data["ret"].AsInt > 0){
            UIPopupIf.Create(ConfigManager.GetInstance().GetText("net_"+data["ret"]), OpenScan, OpenScan);
        }
    }

    private void SendJudgeKey(){
        string str = "carkey_check";
        JSONClass jb = new JSONClass();
        jb["userId"] = GameData.GetInstance().userId;
        jb["key"] = KEY;
        NetManager.GetInstance().Send(str, jb, GetJudgeKey);
    }

    public void GetJudgeKey(JSONNode data){
        int ret = data["ret"].AsInt;
        if(ret == 0){
            // The add-car screen gets ButtonBack for both outcomes, so this scanner stays open
            // underneath until one of them runs.
            UIScanAdd.Create(KEY, data["carId"].AsInt, ButtonBack, ButtonBack, "addCar");
        }
        else if(ret == 1005 || ret == 1000){
            UIPopupIf.Create(ConfigManager.GetInstance().GetText("net_"+data["ret"]), OpenScan, OpenScan);
        }
        else if(ret == 1007){
            UIScanAward.Create(KEY);
            OutScan();
        }
        else{
            UIPopupIf.Create(errorKey, OpenScan, OpenScan);
        }
    }

    private void SendKKGetOldKey(int id){
        JSONClass jb = new JSONClass();
        jb["key"] = KEY;
        // The car id is sent as a string field alongside the scanned key.
        jb["car_id"] = id.ToString();
        NetManager.GetInstance().Send("kkgetkey", jb, GetKKGetOldKey);
    }

    public void GetKKGetOldKey(JSONNode data){
        if(data["ret"].AsInt == 0){

        }else{
            UIPopupWarn.Create(data["info"],null,null);
        }
    }

    private void Send_ActivityScanRoom(string key){
        JSONClass jb = new JSONClass();
        jb["key"] = key;
        jb["userId"] = GameData.GetInstance().userId;
        NetManager.GetInstance().Send("Activity_ScanRoom", jb, Get_ActivityScanRoom);
    }

    private void Get_ActivityScanRoom(JSONNode data){
        if(data["ret"].AsInt == 0){
            UIActivityLocaleInfo.Create(data["data"]);
            OutScan();
        }else{
            // No callbacks are passed, so scanning stays stopped after this warning.
            UIPopupWarn.Create(data["info"], null, null);
        }
    }
    #endregion


    #region 按钮点击事件
    public void ButtonBuy(){
        OutScan();
        UIShop.CreateShop(ShopType.car);
    }

    public void ButtonBack(){
        OutScan();
    }

    public void ButtonScanCar(){
        OutScan();
        // Opened with isChange false, so the car scanner shows its code, car and buy buttons.
        UIScanCar.Create(false);
    }
    #endregion
}
