/*
 * Shows a story stage's entry conditions: the map image and name, then either adventure star
 * conditions (config level 0) or a list of challenge levels with progress states. Ok opens build
 * selection for pve_1v4 and Back returns to map choice; each destroys this view.
 */
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class UILevelCondition : MonoBehaviour
{
	private StoryConfig mStoryConfig;
	private StoryInfo mMyInfo;

	// Use this for initialization
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	public static UILevelCondition Create(StoryConfig config, StoryInfo myInfo)
	{

		GameObject ui = UIManager.GetInstance().CreateUI("UI/UILevelCondition");
		UILevelCondition script = ui.GetComponent<UILevelCondition>();
		script.Init(config, myInfo);
		return script;
	}

	void Init(StoryConfig config, StoryInfo myInfo)
	{
		string language = PlatformMetaData.Instance.language.ToString();
		mStoryConfig = config;
		mMyInfo = myInfo;

		Gow.c(this.gameObject).Find<Button>("Button_Ok").onClick.AddListener(ButtonOk);
		Gow.c(this.gameObject).Find<Button>("Button_Back").onClick.AddListener(ButtonBack);


		JSONClass mapData = ConfigManager.GetInstance().GetMapInfo(config.map).AsObject;
		// finishLine is passed to every list item as the map length.
		int mapLenth = mapData["finishLine"].AsInt;
		Gow.c(this.gameObject).Find<Image>("mapImg").overrideSprite = ImageResource.LoadImgMap(mapData["image"]);
		Gow.c(this.gameObject).Find<Text>("name").text = mapData[language + "MapName"];

		//Hard模式===》挑战模式
		Gow.c(this.gameObject).Find("Condition").SetActive(config.level == 0);
		Gow.c(this.gameObject).Find("Challenge").SetActive(config.level != 0);

		if (config.level == 0)
			AdventureInit(mapLenth);
		else
			ChallengeInit(mapLenth);

	}

	void AdventureInit(int mapLenth)
	{
		GameObject list = Gow.c(this.gameObject).Find("adventureList");
		GameObject item = Gow.c(this.gameObject).Find("adventureItem");
		item.SetActive(false);

		// unlockConditions is an escaped JSON object keyed "1", "2" and so on. Condition i+1 is
		// marked met when the star count is at least i+1, so 2 stars marks the first two.
		JSONClass conditionInfo = JSON.Parse(JsonUtility.UnEscapeJavascriptString(mStoryConfig.unlockConditions)) as JSONClass;

		for (int i = 0; i < conditionInfo.Count; i++)
		{
			string text = conditionInfo[(i + 1).ToString()];

			UIAdventureItem.Create(mStoryConfig, text, item, list, (mMyInfo.Star >= i + 1), mapLenth, i + 1);
		}
	}

	void ChallengeInit(int mapLenth)
	{
		GameObject list = Gow.c(this.gameObject).Find("targetList");
		GameObject item = Gow.c(this.gameObject).Find("target");
		item.SetActive(false);

		int maxLevel = StoryManager.GetInstance().GetStoryMaxLevel(mStoryConfig.storyId);
		Debug.LogWarning(maxLevel);

		// Levels with no config, or with level 0, are skipped.
		for (int i = 1; i <= maxLevel; i++)
		{
			StoryConfig tem = StoryManager.GetInstance().GetStoryConfig(mStoryConfig.storyId, i);

			if (tem == null) continue;
			if (tem.level == 0) continue;

			// State is 2 for levels below the config's level, 1 for its own level and 0 above it.
			// For example, at config level 3, i=1 and 2 give 2, i=3 gives 1 and i=4 gives 0.
			int state = 0;
			state = mStoryConfig.level > i ? 2 : 0;
			Debug.LogWarning(mStoryConfig.level + "   " + i + "state1=" + state);
			state = mStoryConfig.level == i ? 1 : state;

			Debug.LogWarning(mStoryConfig.level + "   " + i + "state2=" + state);

			UIChallengeItem.Create(tem, item, list, state, mapLenth);
		}

	}

	void ButtonOk()
	{
		UIBuildChoose.Create(mStoryConfig.storyId, GameType.pve_1v4, -1, 0, 1, null);
		Destroy(this.gameObject);
	}

	void ButtonBack()
	{
		UIMapChoose.Create(GameType.pve_1v4);
		Destroy(this.gameObject);
	}

}
