/*
 * Displays each text decoded by the ContinuousDemo on this GameObject in its child Text named
 * "info"; Start connects the callback.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class UIScanKeyText : MonoBehaviour {

    private Text text;
    void Start () {
        text = Gow.c(gameObject).Find<Text>("info");
        ContinuousDemo script = gameObject.GetComponent<ContinuousDemo>();
        script.callback = CallBack;
    }
	
    void Update () {
        
    }

    private void CallBack(string str){
        text.text = str;
    }
}
