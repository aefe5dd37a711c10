/*
 * Turns drags inside a 2D box collider into camera movement by passing each frame's screen delta
 * to a TBDCameraMover. On Android and iOS it uses the first moving touch inside the box; elsewhere
 * it uses the held left mouse button. mLastTouchPos is reset to zero when nothing is pressed, so
 * the first frame of a new drag only records a position.
 */
using UnityEngine;
using System;

public class UIShowCamera : MonoBehaviour
{
	public BoxCollider2D boxCollider;
	private TBDCameraMover mMoveCtr;
	private Vector3 mLastTouchPos = Vector3.zero;
	
	void Start()
	{
		// The mover is looked up by this object's own name.
		mMoveCtr = Gow.c(this.gameObject).Find<TBDCameraMover>(this.gameObject.name);
	}

	private bool IsInBoxCollider2D(Vector3 touchPosition, BoxCollider2D touchColliderBox){
		Vector3 rayPos = UIManager.GetInstance().cameraUI.ScreenToWorldPoint(touchPosition);
		// Uses the box's own z so that Contains effectively tests only x and y.
		rayPos.z = touchColliderBox.transform.position.z;
		return touchColliderBox.bounds.Contains(rayPos);
	}

	void Update()
	{
		//判断是否是手机，手机平台是Android与IOS
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			if (Input.touchCount == 0){
				mLastTouchPos = Vector3.zero;
			}
			for (int i = 0; i < Input.touchCount; ++i)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Moved && IsInBoxCollider2D(touch.position, boxCollider))
				{
					Run(touch.position);
					// Only one touch drives the camera per frame.
					break;
				}
			}
		}
		//是PC
		else if(Input.GetMouseButton(0) && IsInBoxCollider2D(Input.mousePosition, boxCollider))
		{
			Run(Input.mousePosition);
		}
		else if(!Input.GetMouseButton(0))
		{
			mLastTouchPos = Vector3.zero;
		}
	}

	private void Run(Vector3 nowPos){
		// Zero stands for "no previous position". For example, a last position of (100,50) and a
		// current one of (110,45) sends OnDrag(10,-5).
		if(!mLastTouchPos.Equals(Vector3.zero)){
			mMoveCtr.OnDrag(nowPos - mLastTouchPos);
		}
		mLastTouchPos = nowPos;
	}

	void OnDestroy(){
	}
}
