/*
 * Runs a car's upgrade screen. Six attribute tabs are shown one at a time, each drawing the car's
 * current value against the car type's level-11 config, and the upgrade button shows the cost of
 * raising the selected attribute by one level. Create builds the prefab and calls InitUI. InitUI
 * finds the widgets, has InitData load the current stats, next-level costs and max config, then
 * wires each tab button to SwitchDisplay. Pressing upgrade checks the bag and sends a request
 * naming the selected attribute. On a zero ret, the reply's level is written into the shared car
 * JSON, the data is reloaded and the tab is redrawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class UIIntensify : MonoBehaviour
{
	private CarAttribute mCarAttribute;

	private Animator mAni;
	private Text mProgressMaxTex;
	private Text mTextIntensifyGold;
	private Image mIntensifyIcon;

	private Text mTitleTex;

	private GameObject mButtonIntensify;
	private GameObject mButtonMax;
	private Button mBackButton;
	private Dictionary<CarPropType, AttriShowClass> mCarAttriShowDic = new Dictionary<CarPropType, AttriShowClass>();

	private CarPropType mState = CarPropType.v;

	private JSONClass mCostItem;

	private JSONNode mCarJson = new JSONClass();

	private JSONNode mSendData = new JSONClass();

	private string mCmd = "car_intensify";

	private string mSendType = string.Empty;

	/// <summary>
	/// Assigning this also pushes the cost onto the upgrade button through ConsumableManager. So
	/// the assignment in SwitchDisplay both stores the cost that LogicIntensify checks and updates
	/// what the player sees.
	/// </summary>
	private JSONClass mIntensifycost
	{
		get
		{
			return mCostItem;
		}
		set
		{
			mCostItem = value;
			ConsumableManager.GetInstance().SetRewardInfo(mCostItem, mButtonIntensify, 1);
		}
	}

	/// <summary>
	/// Top level, used both to cap the next-level cost lookup in InitData and to fetch the max
	/// config that every progress bar divides by.
	/// </summary>
	private static int CAR_LEVEL = 11;

	private CarCostProp mCarCostData;
	private CarProp mCarData;
	private CarConfig mCarMaxData;
	private CarSkinProp mCarSkinProp;
	private int mCarId;

	/// <summary>
	/// Only entry point. InitUI fills every widget field, so it must finish before any button
	/// callback can run.
	/// </summary>
	public static UIIntensify Create(int carId)
	{
		GameObject ui = UIManager.GetInstance().CreateUI("UI/UI/UIIntensify");
		UIIntensify component = ui.GetComponent<UIIntensify>();
		component.InitUI(carId);
		return component;
	}

	private void InitUI(int carId)
	{
		mCarAttribute = Gow.c(base.gameObject).Find<CarAttribute>("car_attr");
		GameObject progress = Gow.c(base.gameObject).Find("progress");

		mCarId = carId;
		// mCarAttribute must be found before this call because InitData calls RefreshAttrs on it.
		InitData();

		string text = (string)mCarJson["carName"];

		// Other languages read a key made of the language enum name plus "Name"; for example,
		// English reads "EnglishName".
		if (PlatformMetaData.Instance.language != SystemLanguage.Chinese)
		{
			text = (string)mCarJson[PlatformMetaData.Instance.language + "Name"];
		}

		GameObject car = Gow.c(base.gameObject).Find("car");
		Tools.GetUGUI_Text(car, "name").text = text;
		Image image = Gow.c(car).Find<Image>("icon");
		ImageResource.LoadCarSprite(image, carId, false, mCarJson["carMaterial"].AsInt);

		// carId and addLevel stay fixed for the life of the view; SendIntensify sets only carProp
		// for each request.
		mSendData["carId"] = mCarId.ToString();
		mSendData["addLevel"] = "1";

		mTitleTex = Gow.c(base.gameObject).Find<Text>("txtword");
		mAni = Gow.c(base.gameObject).Find<Animator>("Ani");
		mButtonMax = Gow.c(base.gameObject).Find("intensifyMax");

		mProgressMaxTex = Gow.c(gameObject).Find<Text>("max");

		mButtonIntensify = Gow.c(base.gameObject).Find("Button_Intensify");
		mBackButton = Gow.c(base.gameObject).Find<Button>("Button_Back");

		mButtonIntensify.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(Button_Intensify));

		mBackButton.onClick.AddListener(new UnityEngine.Events.UnityAction(Button_Back));

		// Labels word1 to word6 all get the same localized text. A label that cannot be found logs
		// its index instead of aborting setup.
		for (int i = 1; i < 7; i++)
		{
			try
			{
				Gow.c(base.gameObject).Find<Text>("word" + i).text = ConfigManager.GetInstance().GetText("limt_speed");
			}
			catch
			{
				UnityEngine.Debug.LogError(i);
			}
		}

		// Each tab takes its button from car_attr and its progress bar from this view's root. Each
		// lambda passes a constant type, so every button selects its own tab.
		mCarAttriShowDic[CarPropType.v] = new AttriShowClass(CarPropType.v, mCarAttribute.gameObject, gameObject);
		mCarAttriShowDic[CarPropType.v].button.onClick.AddListener(delegate
		{
			SwitchDisplay(CarPropType.v);
		});

		mCarAttriShowDic[CarPropType.hp] = new AttriShowClass(CarPropType.hp, mCarAttribute.gameObject, gameObject);
		mCarAttriShowDic[CarPropType.hp].button.onClick.AddListener(delegate
		{
			SwitchDisplay(CarPropType.hp);
		});

		mCarAttriShowDic[CarPropType.a] = new AttriShowClass(CarPropType.a, mCarAttribute.gameObject, gameObject);
		mCarAttriShowDic[CarPropType.a].button.onClick.AddListener(delegate
		{
			SwitchDisplay(CarPropType.a);
		});

		mCarAttriShowDic[CarPropType.sp] = new AttriShowClass(CarPropType.sp, mCarAttribute.gameObject, gameObject);
		mCarAttriShowDic[CarPropType.sp].button.onClick.AddListener(delegate
		{
			SwitchDisplay(CarPropType.sp);
		});

		mCarAttriShowDic[CarPropType.re_sp] = new AttriShowClass(CarPropType.re_sp, mCarAttribute.gameObject, gameObject);
		mCarAttriShowDic[CarPropType.re_sp].button.onClick.AddListener(delegate
		{
			SwitchDisplay(CarPropType.re_sp);
		});

		mCarAttriShowDic[CarPropType.g] = new AttriShowClass(CarPropType.g, mCarAttribute.gameObject, gameObject);
		mCarAttriShowDic[CarPropType.g].button.onClick.AddListener(delegate
		{
			SwitchDisplay(CarPropType.g);
		});

		UIManager.GetInstance().ImageChange(Gow.c(base.gameObject).Find<Image>("levelword"));
		// Draws the default speed tab, which also sets the first cost on the upgrade button.
		SwitchDisplay(mState);
	}

	/// <summary>
	/// Recomputes everything derived from the car's JSON. It is called at setup and again after
	/// each successful upgrade, so stats, costs and max values follow the new level.
	/// </summary>
	private void InitData()
	{
		int num = ConfigManager.GetInstance().GetCarTypeById(mCarId);
		Car carInfo = CarManager.GetInstance().GetCarInfo(mCarId);
		mCarJson = carInfo.carInfoJson;

		mCarSkinProp = CarManager.GetInstance().GetCarSkinProp(carInfo.carId, carInfo.materialId);

		mCarAttribute.RefreshAttrs(mCarJson, mCarSkinProp);

		mCarData = ConfigManager.GetInstance().GetCarProp(mCarJson);
		JSONNode carLevelJson = new JSONClass();
		carLevelJson["carType"] = num.ToString();
		// Cloned so that bumping the levels below leaves the car's stored JSON unchanged.
		carLevelJson["carLevel"] = (mCarJson["carLevel"].Clone() as JSONClass);

		// Each attribute level is raised by one, capped at CAR_LEVEL, so the cost lookup returns
		// next-level costs. For example, "4" becomes "5" while "11" stays "11".
		foreach (JSONNode item in carLevelJson["carLevel"].Childs)
		{
			int level = int.Parse(item.Value);

			if (level < CAR_LEVEL)
			{
				item.Value = (level + 1).ToString();
			}
			UnityEngine.Debug.Log(item.Key + " " + item.Value);
		}

		mCarCostData = ConfigManager.GetInstance().GetCarCostProp(carLevelJson);
		// The max config is keyed by car type at CAR_LEVEL, independent of the car's current
		// levels.
		mCarMaxData = ConfigManager.GetInstance().GetCarPropConfig(CarConfig.CARID(num, CAR_LEVEL));
	}

	/// <summary>
	/// Shows the animator and lets DelayTimeAni hide it after one second. Another upgrade within
	/// that second starts a second coroutine, and whichever finishes first hides it.
	/// </summary>
	private void OnShowIntensifyAni()
	{
		mAni.gameObject.SetActive(true);
		mAni.SetBool("ani", true);

		StartCoroutine(DelayTimeAni());
	}

	private IEnumerator DelayTimeAni()
	{
		yield return new WaitForSeconds(1f);
		mAni.SetBool("ani", false);
        mAni.gameObject.SetActive(false);
	}

	/// <summary>
	/// Types without a tab are ignored. Otherwise every tab is hidden, then the chosen one is shown
	/// and refreshed.
	/// </summary>
	private void SwitchDisplay(CarPropType num)
	{
		if (!mCarAttriShowDic.ContainsKey(num))
		{
			return;
		}
		mState = num;
		foreach (AttriShowClass value in mCarAttriShowDic.Values)
		{
			value.SetActive(false);
		}

		mCarAttriShowDic[mState].SetActive(true);

		// The speed tab takes its skin bonus from max_v rather than v; GetNum below does the same.
		if (mState != CarPropType.v)
		{
			mCarAttriShowDic[mState].Refresh(mCarData, mCarMaxData, mCarSkinProp.GetCarProp(mState));
		}
		else
		{
			mCarAttriShowDic[mState].Refresh(mCarData, mCarMaxData, mCarSkinProp.GetCarProp(CarPropType.max_v));
		}

		mTitleTex.text = mCarAttriShowDic[mState].title;

		// When the current value equals the max, the max label is cleared. Otherwise it shows the
		// max plus any skin bonus.
		if (mCarData.GetCarProp(mState) == mCarMaxData.GetCarProp(mState))
		{
			mProgressMaxTex.text = string.Empty;
		}
		else
		{
			if (mState != CarPropType.v)
			{
				GetNum(mCarMaxData.GetCarProp(mState), mCarSkinProp.GetCarProp(mState));
			}
			else
			{
				GetNum(mCarMaxData.GetCarProp(CarPropType.max_v), mCarSkinProp.GetCarProp(CarPropType.max_v));
			}
		}

		// The upgrade button and its cost appear only while the attribute is below max; at max the
		// max badge replaces them.
		if (mCarData.GetCarProp(mState) < mCarMaxData.GetCarProp(mState))
		{
			mButtonIntensify.SetActive(true);
			mButtonMax.SetActive(false);
			mIntensifycost = mCarCostData.GetCostInfo(mState).AsObject;
		}
		else
		{
			mButtonIntensify.SetActive(false);
			mButtonMax.SetActive(true);
		}
	}

	/// <summary>
	/// A non-zero skin bonus is added and the sum is drawn as green rich text. For example, max 200
	/// with skin 10 shows a green 210, while a zero bonus shows a plain 200.
	/// </summary>
	private void GetNum(float carNum, float skinNum)
	{
		if (skinNum != 0f)
		{
			carNum += skinNum;
			mProgressMaxTex.text = "<color=#13ec42ff>" + carNum + "</color>";
		}
		else
		{
			mProgressMaxTex.text = carNum.ToString();
		}
	}

	/// <summary>
	/// Sends only when CheckBag passes for the current cost. Otherwise it shows a localized
	/// shortage popup and nothing is sent.
	/// </summary>
	private void LogicIntensify()
	{
		if (GameData.GetInstance().CheckBag(mIntensifycost))
		{
			SendIntensify();
		}
		else
		{
			UIPopupInfo.Create(ConfigManager.GetInstance().GetText("warn_money_deficit"));
		}
	}

	private void SendIntensify()
	{
		// mSendType records the attribute at send time, so the reply updates that attribute even
		// if the player has switched tabs meanwhile.
		mSendType = mState.ToString();
		mSendData["carProp"] = mSendType;
		NetManager.GetInstance().Send(mCmd, mSendData, GetIntensifyLevel);
	}

	//强化升级
	public void GetIntensifyLevel(JSONNode data)
	{
		// ret 0 means success and a positive ret shows the server's info text. A negative ret is
		// ignored.
		if (data["ret"].AsInt == 0)
		{
			// The new level goes into the shared car JSON before the car is re-registered, because
			// InitData rebuilds from that JSON.
			mCarJson["carLevel"][mSendType] = (string)data["level"];
			CarManager.GetInstance().AddOrRefreshCar(mCarJson);
			InitData();
			OnShowIntensifyAni();
			SwitchDisplay(mState);
		}
		else if (data["ret"].AsInt > 0)
		{
			UIPopupWarn.Create((string)data["info"],null,null);
		}
	}

	public void Button_Intensify()
	{
		LogicIntensify();
	}

	public void Button_Back()
	{
		GameObject.Destroy(base.gameObject);
	}
}

/// <summary>
/// Holds one attribute tab: its highlight and title under "car_attrt_" plus the enum name (for
/// example car_attrt_hp), and its bars under a child named after the type. The speed tab has three
/// bars, for initial, mid and max speed; every other tab has one.
/// </summary>
public class AttriShowClass
{
	private CarPropType mCarAttriType;

	private GameObject mChoose;

	private Text mTitleText;

	private Image mProgress;

	private Image[] mProgressForSpeed = new Image[3];

	public Button button
	{
		get
		{
			// Searched upward from the highlight, so the highlight must sit under a Button.
			return mChoose.GetComponentInParent<Button>();
		}
	}

	public string title
	{
		get
		{
			return mTitleText.text;
		}
	}

	public AttriShowClass(CarPropType carPropType, GameObject carButtonParent, GameObject carProgressParent)
	{
		mCarAttriType = carPropType;

		GameObject gameObject = Gow.c(carButtonParent).Find("car_attrt_" + carPropType);

		mChoose = Tools.GetUGUI_Image(gameObject, "choose").gameObject;
		mTitleText = Tools.GetUGUI_Text(gameObject, "word");

		gameObject = Gow.c(carProgressParent).Find(carPropType.ToString()).gameObject;
		if (mCarAttriType != CarPropType.v)
		{
			mProgress = Gow.c(gameObject).Find<Image>("1");
		}
		else
		{
			mProgressForSpeed[0] = Gow.c(gameObject).Find<Image>("1");
			mProgressForSpeed[1] = Gow.c(gameObject).Find<Image>("2");
			mProgressForSpeed[2] = Gow.c(gameObject).Find<Image>("3");
		}
	}

	public void SetActive(bool active)
	{
		// A null mProgress marks the speed tab.
		if (mProgress != null)
		{
			mProgress.gameObject.SetActive(active);
			mProgress.transform.parent.gameObject.SetActive(active);
		}
		else
		{
			for (int i = 0; i < mProgressForSpeed.Length; i++)
			{
				mProgressForSpeed[i].gameObject.SetActive(active);
			}

			// All three speed bars are toggled, then bars 0 and 1 are forced off, so only the
			// max-speed bar is ever visible.
			mProgressForSpeed[0].transform.parent.gameObject.SetActive(active);

			mProgressForSpeed[0].gameObject.SetActive(false);
			mProgressForSpeed[1].gameObject.SetActive(false);
		}

		mChoose.SetActive(active);
	}

	public void Refresh(CarProp carDate, CarConfig maxCarDate, float flSkin)
	{
		if (mCarAttriType != CarPropType.v)
		{
			// Fill is current value over level-11 value; for example, 50 of 200 fills 0.25.
			mProgress.fillAmount = carDate.GetCarProp(mCarAttriType) / maxCarDate.GetCarProp(mCarAttriType);

			SetProgressPointer(mProgress, carDate.GetCarProp(mCarAttriType), flSkin);
		}
		else
		{
			// All three bars divide by the max config's max speed, so they share one scale.
			for (int i = 0; i < mProgressForSpeed.Length; i++)
			{
				float mFloat;
				float carSpeed;
				if (i == 0)
				{
					mFloat = carDate.GetInitSpeed();
					carSpeed = maxCarDate.GetMaxSpeed();

				}
				else if (i == 1)
				{
					mFloat = carDate.GetMidSpeed();
					carSpeed = maxCarDate.GetMaxSpeed();
				}
				else
				{
					mFloat = carDate.GetMaxSpeed();
					carSpeed = maxCarDate.GetMaxSpeed();
				}

				mProgressForSpeed[i].fillAmount = mFloat / carSpeed;

				SetProgressPointer(mProgressForSpeed[i], mFloat,flSkin);
			}
		}
	}

	/// <summary>
	/// Reads the fill already set by Refresh, so it must run after the fillAmount assignment. The
	/// pointer x is bar width times fill; for example, width 400 at 0.25 gives 100. The label uses
	/// the same green-bonus rule as GetNum.
	/// </summary>
	private void SetProgressPointer(Image progress, float mFloat,float flSkin)
	{
		float fillAmount = progress.GetComponent<Image>().fillAmount;
		float x = progress.GetComponent<RectTransform>().sizeDelta.x;


		GameObject pointer = Gow.c(progress.gameObject).Find("pointer");
		pointer.transform.localPosition = new Vector2(x * fillAmount, pointer.transform.localPosition.y);


		if (flSkin != 0f) {
			mFloat += flSkin;
			Gow.c(pointer).Find<Text>("num").text = "<color=#13ec42ff>" + mFloat + "</color>";
		}
		else
		{
			Gow.c(pointer).Find<Text>("num").text = mFloat.ToString();
		}
	}
}
