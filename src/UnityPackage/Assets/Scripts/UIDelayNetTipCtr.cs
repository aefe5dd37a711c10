/*
 * Keeps a delay tip visible while Set keeps being called and lets it fade one second after the
 * last call: each Set restarts DelayAni, which fires the animator's "miss" trigger when it runs
 * out and records that in mIsMiss so the next Set replays "appear".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDelayNetTipCtr : MonoBehaviour
{
    private bool mIsMiss;

    public static UIDelayNetTipCtr Create()
    {
        GameObject obj = UIManager.GetInstance().CreateUI("UI/UI/UIGameDelayTip");
        UIDelayNetTipCtr item = obj.GetComponent<UIDelayNetTipCtr>();
        return item;
    }

    public void Set()
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);

        if(mIsMiss) {
            mIsMiss = false;
            GetComponent<Animator> ().SetTrigger ("appear");
        }
        StopAllCoroutines();
        StartCoroutine(DelayAni());
    }

    IEnumerator DelayAni()
    {
        yield return new WaitForSeconds(1);
		GetComponent<Animator>().SetTrigger("miss");
        mIsMiss = true;
    }
}
