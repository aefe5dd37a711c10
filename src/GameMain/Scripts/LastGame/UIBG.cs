/*
 * Opens the background UI from Path; when it starts, it also opens the car frame UI and starts a
 * stand-alone PVE guide game.
 */
using UnityEngine;

public class UIBG : MonoBehaviour
{
    public static string Path = "UI/BG";

    public static UIBG Create()
    {
        GameObject uiObj = UIManager.GetInstance().CreateUI(Path);
        UIBG uiBG = uiObj.GetComponent<UIBG>();
        return uiBG;
    }

    void Start()
    {
        UIManager.GetInstance().CreateUI("UI/CarFrame");

        PVEGuideGameManager.GetInstance().StartStandAloneGame();
    }

    void Update()
    {

    }
}
