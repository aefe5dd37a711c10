/*
 * Shows up to four trial cars, one per PVE guide game in PVEGuideGameManager.guideInfoList, and
 * starts the chosen game. Init fills the slots "guide1" to "guide4" through InitCarInfo and hides
 * empty slots.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICarTry : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public static UICarTry Create()
    {
        GameObject gameObj = UIManager.GetInstance().CreateUI("UI/UI/UICarTry");
        UICarTry uiSkin = gameObj.GetComponent<UICarTry>();
        uiSkin.Init();
        return uiSkin;
    }

    private void Init()
    {
        // 获取PVE数量
        int tryCount = PVEGuideGameManager.GetInstance().guideInfoList.Count;
        // 初始化PVE
        for (int i = 0; i < tryCount; i++)
        {
            // Index 0 maps to the object "guide1".
            InitCarInfo(i);
        }

        // Slot N is visible only when the list has at least N entries.
        Gow.c(gameObject).Find("guide1").SetActive(tryCount > 0);
        Gow.c(gameObject).Find("guide2").SetActive(tryCount > 1);
        Gow.c(gameObject).Find("guide3").SetActive(tryCount > 2);
        Gow.c(gameObject).Find("guide4").SetActive(tryCount > 3);
        
        Gow.c(gameObject).Find<Button>("Button_Back").onClick.AddListener(()=> { Destroy(gameObject); });
    }

    private void InitCarInfo(int index)
    {
        GameObject guide = Gow.c(gameObject).Find("guide" + (index +1 ).ToString());    //获取guide

        // Slots that cannot be found are skipped.
        if (guide == null || index >= PVEGuideGameManager.GetInstance().guideInfoList.Count)
        { 
            return;
        }
       

        PVEGuideGameInfo info = PVEGuideGameManager.GetInstance().guideInfoList[index];
        int robotId = info.selfRobotId;
        Debug.LogWarning(robotId);
        // The car shown is the guide robot's car from the robot config, drawn with material 0.
        int carId = ConfigManager.GetInstance().GetRobot(robotId)["carId"].AsInt;
        ImageResource.LoadCarSprite(Gow.c(guide).Find<Image>("car"), carId, true, 0);
        Gow.c(guide).Find<Text>("carInfo").text = info.guideGameName;
        // info is captured per slot, so each button starts its own game and then closes this
        // screen.
        Gow.c(guide).Find<Button>("car").onClick.AddListener(() => { StartPVE(info); });
    }

    private void StartPVE(PVEGuideGameInfo info)
    {
        PVEManager.GetInstance().StartGuideGame(info);
        Debug.LogWarning(info.guideGameName);
        Destroy(this.gameObject);
    }

}
