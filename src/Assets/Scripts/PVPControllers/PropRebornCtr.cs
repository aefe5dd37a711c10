/*
 * Runs a callback after a delay, then destroys its own GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PropRebornCtr : MonoBehaviour
{
    private System.Action mActionDel;
    public float propAppearTime;
    public float effectMissTime;
    public void Execute(System.Action act)
    {
        mActionDel = act;
        // Keeps the object alive at least 0.1 s after the callback; appear 1 with miss 0.5 becomes
        // miss 1.1.
        if (effectMissTime < propAppearTime + 0.1f)
        {
            effectMissTime = propAppearTime + 0.1f;
        }
        StartCoroutine(ExecuteDel());
    }

    IEnumerator ExecuteDel()
    {
        // Yielding a plain value waits one frame.
        yield return 2;
        yield return new WaitForSeconds(propAppearTime);
        if (mActionDel != null)
            mActionDel();
        yield return new WaitForSeconds(effectMissTime - propAppearTime);
        Destroy(gameObject);
    }
   
}
