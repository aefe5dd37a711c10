/*
 * Shows a star rating that updates while a story level runs. Create instantiates the prefab and
 * Init reads three thresholds from the level's unlock conditions JSON. Start subscribes OnUpdate
 * to the manager's turnRunDel, and OnDestroy removes it. Each update picks a measure by checkpoint
 * type, and CheckStarNum turns it into zero to three stars for SetStarCondition to show.
 */
using Protocol;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIStarCondition : MonoBehaviour
{
	StoryConfig mStoryInifo;
	int mStar1;
	int mStar2;
	int mStar3;
	int mCurrentStar;
	PlayerCarController mMyCarController;

	void Start ()
	{
        PVPMgrProvider.Get().GetMgr().turnRunDel += OnUpdate;
        mMyCarController = PVPViewManager.GetInstance().GetCarController();
	}
	void Update()
    {
	}
	void OnDestroy()
    {
	    PVPMgrProvider.Get().GetMgr().turnRunDel -= OnUpdate;
	}
	public static UIStarCondition Create(GameObject parent, StoryConfig storyInfo)
	{
		GameObject obj = Tools.createGameObjectTr("UI/UIInGame/UIStarCondition", parent);
		UIStarCondition auto = obj.GetComponent<UIStarCondition>();
		auto.Init (storyInfo);
		return auto;
	}
	void Init(StoryConfig storyInfo)
	{
		mStoryInifo = storyInfo;

		// The unlock conditions are stored as an escaped JSON string, so they are unescaped before
		// parsing. An empty object means the level has no star rules, and the widget destroys
		// itself.
		JSONClass unlockConditions = (JSONClass)JSONNode.Parse (JsonUtility.UnEscapeJavascriptString (mStoryInifo.unlockConditions));
		if (unlockConditions.Count == 0) {
			Destroy (gameObject);
			return;
		}
		mStar1 = unlockConditions ["1"].AsInt;
		mStar2 = unlockConditions ["2"].AsInt;
		mStar3 = unlockConditions ["3"].AsInt;
		if (storyInfo.checkpointType == checkpointType.dead) {
			// A dead checkpoint starts at 0 stars, and every other type starts at 3. mCurrentStar
			// is set before SetStarCondition, so this first call does not play the star animation.
			mCurrentStar = 0;
		} else {
			mCurrentStar = 3;
		}
		SetStarCondition (mCurrentStar);
	}

	void OnUpdate()
	{
		switch (mStoryInifo.checkpointType) {
		case checkpointType.dead:
			CheckDeadStar ();
			break;
		case checkpointType.limit:
			CheckLimitStar ();
			break;
		case checkpointType.distance:
			CheckDistanceStar ();
			break;
		case checkpointType.gold:
			CheckGoldStar ();
			break;
		case checkpointType.BossBattle:
			CheckBossStar ();
			break;
		default:
			break;
		}
	}
	void SetStarCondition(int star)
	{
		// At 0 stars the number and the star icon are both hidden.
		Gow.c (gameObject).Find ("num").SetActive (star != 0);
		Gow.c (gameObject).Find ("star1").SetActive (star != 0);
		Gow.c (gameObject).Find<Text> ("num").text = star.ToString ();
		// uianistar is switched off and back on only when the star count changes, which replays
		// its animation.
		if (mCurrentStar != star) {
			Gow.c (gameObject).Find ("uianistar").SetActive (false);
			Gow.c (gameObject).Find ("uianistar").SetActive (true);
			mCurrentStar = star;
		}
	}
	void CheckBossStar()
	{
		CarInfo carInfo = mMyCarController.GetCarInfo ();
		// This is the hp of the player's own car as a whole percentage, for example hp 30 of hpMax
		// 120 gives 25. A higher value earns more stars.
		int monsterHpPer = (int)((float)carInfo.hp / (float)carInfo.hpMax * 100);
		CheckStarNum (monsterHpPer, true);
	}
	void CheckDeadStar()
	{
		int num = mMyCarController.GetCarInfo ().collideObstacleCount;
		CheckStarNum (num, false);
	}
	void CheckLimitStar()
	{
		int num = (int)mMyCarController.GetCarInfo ().runningDistance;
		CheckStarNum (num, true);
	}
	void CheckDistanceStar()
	{
		// The current turn time is divided by 1000, and a lower result earns more stars.
		int num = (int)(PVPMgrProvider.Get().GetMgr().GetCurTurnTime () / 1000);
		CheckStarNum (num, false);
	}
	void CheckGoldStar()
	{
		int num = (int)mMyCarController.GetCarInfo ().runningDistance;
		CheckStarNum (num, false);
	}
	/// <summary>
	/// The thresholds are tested from 3 down to 1, so the best tier that matches wins. With
	/// bigger-is-better and thresholds 100, 200, 300, a value of 250 gives 2 stars. With
	/// smaller-is-better and thresholds 5, 3, 1, a value of 2 gives 2 stars and a value of 6 gives
	/// 0.
	/// </summary>
	void CheckStarNum(int curNum, bool biggerIsBetter)
	{
		int star;
		if (biggerIsBetter) {
			if (curNum >= mStar3) {
				star = 3;
			} else if (curNum >= mStar2) {
				star = 2;
			} else if (curNum >= mStar1) {
				star = 1;
			} else {
				star = 0;
			}
		} else {
			if (curNum <= mStar3) {
				star = 3;
			} else if (curNum <= mStar2) {
				star = 2;
			} else if (curNum <= mStar1) {
				star = 1;
			} else {
				star = 0;
			}
		}
		SetStarCondition (star);
	}
}
