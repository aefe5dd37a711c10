/*
 * Represents one player slot on the matchmaking screen. The slot marked isSelfPos shows the local
 * player's car, skill and name in Awake; other slots start in waite and are driven by
 * UISoloBuilding's ItemState, which reads and writes the public timer fields. Each time a non-self
 * slot is enabled, it draws new timings, car and skill from the MatchAniRange config, so it looks
 * different each time it reappears. Init, InitRobot and CarLoading replace that random look with a
 * real player, a configured robot or an empty placeholder.
 */
using UnityEngine.UI;
using UnityEngine;
using SimpleJSON;

public class UISoloBuildingItem : MonoBehaviour
{
	private const string CAR_PATH = "UI/img/car/car_{0}";
	private const string GRIL_PATH = "UI/img/car";

	private Image mCarIma;
	private Text mPlayerName;
	private Image mSkilIcon;
	private GameObject mReadyObj;
	private GameObject mNullObj;

	public bool isSelfPos; //是否自己玩家
	private string mUserId;

	public UISoloBuilding.itemState itemState;
	/// <summary>
	/// Seconds accumulated by ItemState in 0.1 s steps; compared against outTime and waiteTime and
	/// reset to 0 on each state change.
	/// </summary>
	public float time;
	public float outTime;
	public float putTime;
	public float waiteTime;
	private JSONNode mJson;
	public string playerName;
	private JSONNode mMatchAniRange;

	/// <summary>
	/// Server entry for a real opponent, set by RefreshItemInfo; a non-null value ends the
	/// placeholder cycle in ItemState.
	/// </summary>
	public JSONNode Json{
		get{ return mJson;}
		set{ mJson = value; }
	}

	private void Awake ()
	{
		mCarIma = gameObject.Find<Image> ("icon");
		mPlayerName = gameObject.Find<Text> ("name");
		mSkilIcon = gameObject.Find<Image> ("skillicon");

		gameObject.Find ("NO.1").SetActive (false);
		// The self slot returns here, so mReadyObj, mNullObj and mMatchAniRange stay unset for it;
		// Init, TryClear and OnEnable all return early for the self slot.
		if (isSelfPos) {
			InitSelf ();
			return;
		} 
		mMatchAniRange = ConfigManager.GetInstance ().MatchAniRange;
		mReadyObj = gameObject.Find ("ready");
		mNullObj = gameObject.Find ("null");

		mReadyObj.SetActive (true);
		mNullObj.SetActive (false);
		itemState = UISoloBuilding.itemState.waite;
	}

	private void InitSelf(){
		mUserId = GameData.GetInstance ().userId;
		var john = GameData.GetInstance ().jsonBuildData.AsObject;


		var carId = john["carId"].AsInt;
		var girlType = GirlManager.GetInstance().girlType;

		mCarIma.gameObject.SetActive (true);
		ImageResource.LoadCarSprite(mCarIma, carId, false, CarManager.GetInstance().GetCarInfo(carId).materialId);
		mSkilIcon.sprite = ImageResource.LoadSkillSprite(girlType);

		mPlayerName.text = GameData.GetInstance().userName;
		gameObject.Find ("NO.1_bg").SetActive (false);
		// The title badge and its background appear only when FlauntManager returns a name.
		if (FlauntManager.GetInstance ().GetName () != null) {
			var obj = gameObject.Find ("NO.1");
			obj.SetActive (true);
			obj.Find<Text> ("AcbilityName1").text = FlauntManager.GetInstance ().GetName ();
			gameObject.Find ("NO.1_bg").SetActive (true);
		}
	}

	/// <summary>
	/// Makes the slot visible with the robot's configured car, material, skill and name,
	/// independent of the timer cycle.
	/// </summary>
	public void InitRobot(JSONNode robotData){
		gameObject.SetActive (true);
		mCarIma.gameObject.SetActive (true);
		ImageResource.LoadCarSprite(mCarIma, robotData["carId"].AsInt, false, robotData["carMaterial"].AsInt);
		mSkilIcon.sprite = ImageResource.LoadSkillSprite(robotData["girlType"].AsInt);
		mPlayerName.text = (string)robotData["name"];
	}

	public void CarLoading(){
		gameObject.SetActive (true);
		mReadyObj.SetActive (false);
		mNullObj.SetActive (true);
	}

	/// <summary>
	/// Reads userId, userName, carId, carMaterial and skillId from the server entry and switches
	/// the slot from the empty marker to the ready marker.
	/// </summary>
	public void Init(JSONNode node)
	{
		if (isSelfPos) {
			return;
		}
		mReadyObj.SetActive (true);
		mNullObj.SetActive (false);

		mUserId = node ["userId"];
		mPlayerName.text = node ["userName"];

		mCarIma.gameObject.SetActive (true);
		ImageResource.LoadCarSprite(mCarIma,node ["carId"].AsInt, false, node ["carMaterial"].AsInt);
		mSkilIcon.sprite = ImageResource.LoadSkillSprite (node ["skillId"].AsInt);
	}

	public void TryClear()
	{
		if (!isSelfPos) {
			mReadyObj.SetActive (false);
			mNullObj.SetActive (true);
		}
	}

	public void OutAni(){
		Animator anim = gameObject.GetComponent<Animator> ();
		anim.SetBool ("isOut", true);
	} 

	private void OnEnable(){
		if (isSelfPos)
			return;
		// Config ranges are in milliseconds; with min 500 and max 2000 the integer Random.Range
		// excludes 2000, giving 0.5 to 1.999 seconds.
		outTime = UnityEngine.Random.Range (mMatchAniRange ["inRoomTime"] ["min"].AsInt, mMatchAniRange ["inRoomTime"] ["max"].AsInt) / 1000f;
		waiteTime = UnityEngine.Random.Range (mMatchAniRange ["waiteTime"] ["min"].AsInt, mMatchAniRange ["waiteTime"] ["max"].AsInt) / 1000f;
		var carRange = JsonUtility.GetArray(mMatchAniRange ["carId"] ["range"]);
		var skillRange = JsonUtility.GetArray(mMatchAniRange ["skillId"] ["range"]);
		mPlayerName.text = playerName;
		mCarIma.gameObject.SetActive (true);
		// The car material is a random integer from 0 to 3.
		ImageResource.LoadCarSprite(mCarIma, RandomArray(carRange.AsArray), false, UnityEngine.Random.Range (0, 4));
		mSkilIcon.sprite = ImageResource.LoadSkillSprite (RandomArray(skillRange.AsArray));
	}

	private int RandomArray(JSONArray array){
		var index = UnityEngine.Random.Range (0, array.Count);
		return array [index].AsInt;
	}
}
