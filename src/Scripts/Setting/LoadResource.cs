/*
 * Warms up prefabs by instantiating each one under a temporary "preload" holder, keeping it active
 * for a few frames, then deactivating it. PreloadImpl starts one BuildOne coroutine per entry, one
 * frame apart, while UIManager and AudioManager are flagged as preloading. The flags are cleared
 * and the holder hidden once every coroutine has been started.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LoadResource : MonoBehaviour
{
    public GameObject[] preLoadObjs = new GameObject[0];
    /// <summary>
    /// Frames each instance stays active before BuildOne deactivates it.
    /// </summary>
    int mDelayFrame = 3;
    public IEnumerator PreloadImpl()
    {
        UIManager.GetInstance().isPreLoad = true;
        AudioManager.GetInstance().isPreLoad = true;
        GameObject preLoadObj = new GameObject("preload");
        preLoadObj.transform.SetParent(transform);
        // Places the holder far from the origin so its active children sit away from the visible
        // scene.
        preLoadObj.transform.localPosition = new Vector3(-10000, -10000, -10000);
        foreach (GameObject preEffect in preLoadObjs)
        {
            StartCoroutine( BuildOne(preEffect, preLoadObj) );
            // Waits one frame between spawns so instantiation is spread over frames.
            yield return 1;
        }
        UIManager.GetInstance().isPreLoad = false;
        AudioManager.GetInstance().isPreLoad = false;
        preLoadObj.SetActive(false);
    }

    IEnumerator BuildOne(GameObject preEffect, GameObject preLoadObj)
    {
        // Null entries in preLoadObjs are skipped.
        if (preEffect == null) yield break;
        GameObject effectObj = GameObject.Instantiate(preEffect) as GameObject;
        effectObj.transform.SetParent(preLoadObj.transform);
        effectObj.transform.localPosition = Vector3.zero;
        effectObj.ActiveAll();
        for (int i = 0; i < mDelayFrame; i++)
        {
            yield return 1;
        }
        effectObj.SetActive(false);
    }
}
