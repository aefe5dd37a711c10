/*
 * Each frame, shows the child named "noskill2" while the controlled car's propSkillId is positive
 * and hides it otherwise; Start must find it first.
 */
using UnityEngine;

public class EMPSkillSingleCtr : MonoBehaviour {

    GameObject mNoSkillPropObj;

    public void Start() {
        mNoSkillPropObj = Gow.c(gameObject).Find("noskill2");

    }
    private void Update() {

        if(PVPViewManager.GetInstance().GetCarController().GetCarInfo().propSkillId > 0) {

            mNoSkillPropObj.SetActive(true);

        }
        else {
            mNoSkillPropObj.SetActive(false);
        }

    }

}
