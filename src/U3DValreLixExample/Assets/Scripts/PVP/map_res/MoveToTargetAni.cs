/*
 * Flies an object into a target. After an optional wait, it reparents the object to the target and
 * each frame moves its local position toward the target's origin at a fixed speed. It destroys
 * itself once total elapsed time reaches distance divided by speed plus the wait. Nothing runs
 * until Init supplies a target.
 */
using UnityEngine;

public class MoveToTargetAni : MonoBehaviour
{
    private GameObject mTarget;
    private float mSpeed;
    private bool mIsDestroy;
    private float mCurrentTime;
    private float mMaxTime;
    private float mWaitTime;
    private bool mIsMove;

    public void Init(GameObject target, float limitSpeed, float waitTime = 0)
    {
        mWaitTime = waitTime;
        mSpeed = limitSpeed;
        mTarget = target;
        mIsMove = false;

        mCurrentTime = 0;
    }

    private void SetMove()
    {
        mIsMove = true;
        transform.SetParent(mTarget.transform);
        // The lifetime is measured from Init and includes the wait. For example, with distance 10,
        // speed 5 and wait 1, the limit is 3 seconds, of which about 2 are spent moving.
        mMaxTime = Vector3.Distance(transform.localPosition, Vector3.zero) / mSpeed + mWaitTime;
    }

    private void MoveUpdata()
    {
        var vectory = -transform.localPosition;
        var moveVec = vectory.normalized * mSpeed * Time.deltaTime;
        transform.localPosition += moveVec;
        if (mCurrentTime >= mMaxTime)
        {
            Destroy(gameObject);
        }
    }

	// Update is called once per frame
	void Update () {
		// A missing target also covers the destroyed case: Unity's null check is true for
		// destroyed objects, so the object stops moving rather than throwing.
		if(mTarget == null)
        {
            return;
        }

        mCurrentTime += Time.deltaTime;
        if (mCurrentTime < mWaitTime)
        {
            return;
        }

        if (!mIsMove)
        {
            SetMove();
        }

        MoveUpdata();
	}
}
