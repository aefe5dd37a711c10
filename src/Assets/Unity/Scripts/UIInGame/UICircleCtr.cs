/*
 * Shows the current lap against the race's lap limit for the player's car. Init reads the limit
 * from the PVP rule, starts the counter at 1 and hooks RefreshCircle onto the in-game run
 * delegate, which OnDestroy removes again. Each call compares the car's completed laps with the
 * shown lap and, when they have grown, updates the text, blinks and spawns a lap-finished
 * animation.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UICircleCtr : MonoBehaviour
{
	PlayerCarController mPlayerCarController;


	Text mAllCircleText;
	Text mNowCircleText;
	Animator mCircleBlinkAni;

	int mCircleNow;

	public static UICircleCtr Create(GameObject parent)
	{
		GameObject temObj = Tools.createGameObjectTr("UI/UIInGame/UICircle", parent);
		UICircleCtr scriptTem = temObj.GetComponent<UICircleCtr>();
		scriptTem.Init();

		return scriptTem;
	}

	void Init ()
	{

		mPlayerCarController = PVPViewManager.GetInstance ().GetCarController ();

		mCircleNow = 1;

		mAllCircleText = Gow.c (gameObject).Find<Text> ("all");
		mNowCircleText = Gow.c (gameObject).Find<Text> ("now");
		mCircleBlinkAni = Gow.c (gameObject).Find<Animator> ("round");
		mAllCircleText.text = PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetLimitCircle ().ToString ();
		mNowCircleText.text = mCircleNow.ToString ();
		RefreshCircle ();

		if (PVPViewManager.GetInstance().GetInGame().onRunDel != null) {
			PVPViewManager.GetInstance().GetInGame().onRunDel += RefreshCircle;
		} else {
			PVPViewManager.GetInstance().GetInGame().onRunDel = RefreshCircle;
		}
	}

	void RefreshCircle ()
	{
		int circleCount = mPlayerCarController.GetCarInfo ().circleCount;
		// The shown lap is completed laps plus one and only moves forward: with circleCount 1 and
		// mCircleNow 1, it becomes 2.
		if (mCircleNow < circleCount + 1) 
		{
			
			mCircleNow = circleCount + 1;
			mNowCircleText.text = mCircleNow.ToString ();
			mCircleBlinkAni.SetTrigger ("blink");

			// Reaching the limit, e.g. lap 3 of 3, spawns the final-lap animation; a lower lap
			// spawns the normal one, filled with "2" and "/3" for lap 2 of 3.
			if (mCircleNow >= PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetLimitCircle ()) {
				Tools.createGameObjectTr ("UI/UIInGame/UIani_CircleFinishLast", gameObject);
			} else {
				GameObject aniObj = Tools.createGameObjectTr ("UI/UIInGame/UIani_CircleFinishNormal", gameObject);
				Gow.c (aniObj).Find<Text>("limit").text = "/" +PVPMgrProvider.Get ().GetMgr ().GetPvpRule ().GetLimitCircle ().ToString ();
				Gow.c (aniObj).Find<Text>("num").text = mCircleNow.ToString ();
			}
		}
	}

	void OnDestroy ()
	{
		// Unhooking stops the run delegate from calling into this destroyed component.
		PVPViewManager.GetInstance ().GetInGame ().onRunDel -= RefreshCircle;
	}
}
