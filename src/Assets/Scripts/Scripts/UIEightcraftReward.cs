/*
 * Static reward-info popup. Create loads the prefab and Init wires Button_OK to destroy it; no
 * content is set from code.
 */
using UnityEngine;

public class UIEightcraftReward : MonoBehaviour {
	
	void Start () {
	}
	
	void Update () {
	}

    public static UIEightcraftReward Create()
    {
        GameObject o = UIManager.GetInstance().CreateUI("UI/Eightcraft/EightcraftReward");
        UIEightcraftReward script = o.GetComponent<UIEightcraftReward>();
        script.Init();

        return script;
    }

    void Init() {
        Gow.c(this.gameObject).Find<UnityEngine.UI.Button>("Button_OK").onClick.AddListener(ButtonOK);
    }

    void ButtonOK()
    {
        Destroy(this.gameObject);
    }
}
