/*
 * Scene controller for the skill editor. Awake finds the player car and the enemy and gold parents
 * by name and publishes itself as the singleton. Start waits for the config download before wiring
 * the two buttons, which create and tear down one SkillEditorDemoPlayer at a time. The query
 * methods build a fresh list of scene objects on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillEditorManager : MonoBehaviour {
    private static SkillEditorManager sInstance = null;

    public InputField mSkillInput;
    public Toggle mIsMeToggle;
    public Button mStartBtn;
    public Button mFinishBtn;
    public float goldFlySpeed;
    private GameObject mMyCarGo;
    private GameObject mCarsParent;
    private GameObject mGoldParent;

    private SkillEditorDemoPlayer mSkillDemoPlayer;

    void Awake()
    {
        sInstance = this;
        mMyCarGo = GameObject.Find("myCar");
        mCarsParent = GameObject.Find("enemys");
        mGoldParent = GameObject.Find("golds");
    }

    /// <summary>
    /// The buttons are hooked up only after the download finishes and ConfigManager is initialised,
    /// so no demo can read skill config before it is loaded.
    /// </summary>
    IEnumerator Start()
    {
        DownManager.GetInstance().Init(this);
        DownManager.GetInstance().DownloadMD5(null);
        while(!DownManager.GetInstance().isFinish)
        {
            yield return 1;
        }

        yield return 1;
        ConfigManager.GetInstance().Init();


        mStartBtn.onClick.AddListener(StartPlaySkill);
        mFinishBtn.onClick.AddListener(StopPlaySkills);
    }

	public static SkillEditorManager GetInstance() {
        return sInstance;
	}

    public void StartPlaySkill()
    {
        // Only one demo runs at a time; the finish button must be pressed before the next one
        // starts.
        if (mSkillDemoPlayer != null)
        {
            return;
        }
        // Text that is not an integer makes int.Parse throw, and ids below 10 are ignored.
        int skillId = int.Parse(mSkillInput.text);
        if (skillId < 10)
        {
            return;
        }
        bool isMe=mIsMeToggle.isOn;
        mSkillDemoPlayer = gameObject.AddComponent<SkillEditorDemoPlayer>();
        mSkillDemoPlayer.Init(skillId, isMe);
        mSkillDemoPlayer.StartDemo();
    }

    public void StopPlaySkills()
    {

        if (mSkillDemoPlayer == null)
        {
            return;
        }
        mSkillDemoPlayer.FinishDemo();
        mSkillDemoPlayer = null;
        // Shows again the scene golds that ExtrEffectView hid.
        foreach (var go in GetAllGolds())
        {
            go.SetActive(true);
        }

    }


    public GameObject GetRandomGo()
    {
        int randCount = mCarsParent.transform.childCount;
        // Integer Random.Range excludes its upper bound, so the index runs from 0 to count-1.
        int randIdx = UnityEngine.Random.Range(0, randCount);
        return mCarsParent.transform.GetChild(randIdx).gameObject;
    }

    public GameObject GetMyCarGo()
    {
        return mMyCarGo;
    }

    public GameObject GetCarParent()
    {
        return mCarsParent;
    }

    public GameObject GetGoldParent()
    {
        return mGoldParent;
    }

    /// <summary>
    /// Returns every child of the enemy parent, plus the player car when isMe is false. From the
    /// player's side only enemies count; from an enemy's side the player is included.
    /// </summary>
    public List<GameObject> GetAllCars(bool isMe)
    {
        List<GameObject> cars = new List<GameObject>();
        for (int i = 0; i < mCarsParent.transform.GetChildCount(); i++)
        {
            cars.Add(mCarsParent.transform.GetChild(i).gameObject);
        }
        if (!isMe)
        {
            cars.Add(mMyCarGo);
        }
        return cars;
    }
    public List<GameObject> GetAllGolds()
    {
        List<GameObject> golds = new List<GameObject>();
        for (int i = 0; i < mGoldParent.transform.childCount; i++)
        {
            golds.Add(mGoldParent.transform.GetChild(i).gameObject);
        }
        return golds;
    }
}
