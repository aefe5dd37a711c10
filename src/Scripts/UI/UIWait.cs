/*
 * Waiting overlay: Create sets the mask's visibility at once, while allObj stays hidden until
 * waitUIOpenTime passes, so shorter waits never show it.
 */
using UnityEngine;
using System.Collections;

public class UIWait : MonoBehaviour
{
    public static GameObject Create(bool isMaskOpen=true)
    {
        GameObject script = UIManager.GetInstance().CreateUI("UI/UI/httpWait");
        // maskObj and allObj must be assigned on the prefab.
        script.GetComponent<UIWait>().maskObj.SetActive(isMaskOpen);
        return script;
    }

    public GameObject allObj, maskObj;

    void Start()
    {
        allObj.SetActive(false);
        StartCoroutine(DelayOpen());
    }

    IEnumerator DelayOpen()
    {
        yield return new WaitForSeconds(ConfigManager.GetInstance().waitUIOpenTime);
        allObj.SetActive(true);
    }
}
