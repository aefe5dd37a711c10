/*
 * Shows a debug frame-rate readout. Outside debug mode the object switches itself off in Start.
 * Otherwise Update counts frames and, once per updateInterval of real time, writes the slow-frame
 * count and the average frames per second to label.
 */
using UnityEngine;
using UnityEngine.UI;


public class ShowFps : MonoBehaviour {

	public Text label;
	public float updateInterval = 0.5f;
	public float slowestValue = 0.1f;
	private int frames = 0;
	private float startTime;
    private int slowCount = 0;

	

    private void Start() {

        if(!PlatformMetaData.Instance.isDebugMode) {
            gameObject.SetActive(false);
            return;
        }
	    startTime = Time.realtimeSinceStartup;

		if(!PlatformMetaData.Instance.isDebugMode) {
            label.gameObject.SetActive(false);
        }
		label.gameObject.SetActive(true); 
    }

    private void Update()
	{ 
		++ frames;
		float fTime = Time.realtimeSinceStartup;

        if(Time.deltaTime > slowestValue)
            slowCount++;

        if(fTime - startTime > updateInterval)
        {
            // The slow-frame count is never reset and is shown modulo 100. For example, 31 frames
            // over 0.51 s shows "60.8".
            label.text = slowCount%100 + " " +(frames/(fTime-startTime)).ToString("f1");

            frames = 0;
		    startTime = Time.realtimeSinceStartup;
        } 
	}

} 
