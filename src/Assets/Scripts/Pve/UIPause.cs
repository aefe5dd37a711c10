/*
 * Shows the in-game pause button: pressing it sets the shared pause flag on the PVE network
 * manager and opens a confirm popup. The popup's two choices either clear the flag to resume, or
 * reset the time scale, broadcast the end event and leave the match.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPause : MonoBehaviour
{
    public static UIPause Create(GameObject parent)
    {
        GameObject prefab = Tools.createGameObjectTr("UI/UIInGame/UIPause", parent);
        UIPause ctr = prefab.GetComponent<UIPause>();
        ctr.Init();
        return ctr;
    }

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

    void Init()
    {
        Button pause = Gow.Get(this.gameObject).Find<Button>("Pause");
        pause.onClick.AddListener(OnPause);
    }

    void OnPause()
    {
        PVENetWorkManager.GetInstance().isPause = true;

        UIPopupIf.Create(ConfigManager.GetInstance().GetText("pause"),TurnBackToMap,Continue);
    }

    void Continue()
    {
        PVENetWorkManager.GetInstance().isPause = false;
    }

    void TurnBackToMap()
    {
        // Forces normal speed (1) before leaving, whatever the time scale is at this moment.
        Time.timeScale = 1f;
        
        PVENetWorkManager.GetInstance().isPause = false;
        EventNotificationCenter.GetInstance().Broadcast("on_pvp_end");
        PVPCtrlManager.GetInstance().BreakOutGame();
    }
}
