/*
 * Two match controllers read their tuning from the value config. ArcadeLogicCtr gives each car
 * extra time as it passes a rising series of distance checkpoints. BombingLogicCtr decides when
 * bomb waves are due and where the bombs land. For bombing, Update returns true when a wave is
 * due, and the caller then passes an op time to Cast. Both have a Clone that shares the config
 * arrays by reference and copies the progress counters, so a clone can advance on its own without
 * changing the original. BombingLogicCtr also saves and restores its counter through ToJson and
 * SyncState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ArcadeLogicCtr
{
    /// <summary>
    /// Each entry is [distance, bonus time in ms]; config seconds are multiplied by 1000. After the
    /// constructor the entries are in ascending order of distance.
    /// </summary>
    private List<int[]> mDisAddTimeList = new List<int[]>();
    private int mDefaultDis;
    private int mDefaultTime;

    /// <summary>
    /// Maps each player id to the index of the next checkpoint that car has not yet passed.
    /// </summary>
    private Dictionary<string, int> mCountRecord = new Dictionary<string, int>();
    private int mLastIndex;

    public ArcadeLogicCtr(List<CarInfo> carInfos)
    {
        SimpleJSON.JSONArray timeArray = JsonUtility.GetArray(ConfigManager.GetInstance().GetValueConfig()["时间加成配置"]);
        for (int i = 0; i < timeArray.Count; i++)
        {
            SimpleJSON.JSONArray disTimeJson = timeArray[i].AsArray;
            int[] disTime = new int[2] { disTimeJson[0].AsInt, disTimeJson[1].AsInt * 1000 };
            mDisAddTimeList.Add(disTime);
        }
        // Sorts by distance, ascending. Equal distances keep no fixed order because the comparer
        // never returns 0.
        mDisAddTimeList.Sort((x, y) =>
        {
            return x[0] <= y[0] ? -1 : 1;
        });
        // Defaults used past the last configured entry: the distance step between extra
        // checkpoints, and the bonus time in ms.
        SimpleJSON.JSONArray defaultAddJson = JsonUtility.GetArray(ConfigManager.GetInstance().GetValueConfig()["时间加成默认值"]);
        mDefaultDis = defaultAddJson[0].AsInt;
        mDefaultTime = defaultAddJson[1].AsInt * 1000;

        foreach (CarInfo info in carInfos)
        {
            mCountRecord[info.GetPlayerId()] = 0;
        }
    }

    public ArcadeLogicCtr(ArcadeLogicCtr model)
    {
        // The checkpoint list is shared with the model. The counts go into a new dictionary so the
        // two controllers track progress separately.
        mDisAddTimeList = model.mDisAddTimeList;
        mDefaultDis = model.mDefaultDis;
        mDefaultTime = model.mDefaultTime;
        mCountRecord = new Dictionary<string, int>();
        foreach (var item in model.mCountRecord)
        {
            mCountRecord[item.Key] = item.Value;
        }
    }

    public ArcadeLogicCtr Clone()
    {
        return new ArcadeLogicCtr(this);
    }

    public void Update()
    {
        if (!PVPMgrProvider.Get().GetMgr().GetPvpRule().IsArcadeModel())
        {
            return;
        }
        List<string> remove = new List<string>();
        // A car gains at most one checkpoint per call, even if it has already passed several.
        foreach (string key in mCountRecord.Keys)
        {
            CarInfo info = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetCarInfo(key);
            int index = mCountRecord[key];
            int dis;
            int addTime;
            if (index < mDisAddTimeList.Count)
            {
                dis = mDisAddTimeList[index][0];
                addTime = mDisAddTimeList[index][1];
            }
            else
            {
                // Checkpoints past the list are spaced by the default distance. For example, with
                // 3 entries, a last distance of 1000 and a default of 200, index 4 gives
                // releaseCount 2, so dis is 1400.
                int releaseCount = (index - mDisAddTimeList.Count) + 1;
                dis = mDisAddTimeList[mDisAddTimeList.Count - 1][0] + releaseCount * mDefaultDis;
                addTime = mDefaultTime;
            }
            // The car must be strictly beyond the checkpoint.
            if (info.position.y > dis)
            {
                info.AddLimitTime(addTime);
                remove.Add(key);
                EventNotificationCenter.GetInstance().Broadcast("PVP_effect_arcadeAddTime", info.GetPlayerId(),addTime);
            }
        }

        // The increments are made after the loop because changing the dictionary while its keys
        // are being enumerated can invalidate the enumerator.
        foreach (string rm in remove)
        {
            mCountRecord[rm]++;
        }

    }
}

public class BombingLogicCtr
{
    /// <summary>
    /// Wave trigger times in ms, in config order.
    /// </summary>
    private long[] mCastTimes;
    /// <summary>
    /// Share of cells that stay active for each wave, stored in config as per mille. For example,
    /// 750 becomes 0.75.
    /// </summary>
    private float[] mCastRates;
    private int mInterval;
    private int mUnitDis;
    private float mUnitX;
    private float mUnitCount;

    private int mNearDifference;
    private int mFarDifference;
    private int mIntervalTime;

    private int mWaitSuccessCount;
    private int mCastCount;
    private SimpleJSON.JSONNode mSkillJson;

    public BombingLogicCtr()
    {
        PVPManager mgr = PVPMgrProvider.Get().GetMgr();
        SimpleJSON.JSONArray timeArray = JsonUtility.GetArray(ConfigManager.GetInstance().GetValueConfig()["轰炸触发时间配置"]);
        SimpleJSON.JSONArray rateArray = JsonUtility.GetArray(ConfigManager.GetInstance().GetValueConfig()["轰炸点生效比例"]);
        mCastTimes = new long[timeArray.Count];
        for (int i = 0; i < mCastTimes.Length; i++)
        {
            mCastTimes[i] = timeArray[i].AsInt * 1000;
        }
        mCastRates = new float[rateArray.Count];
        for (int i = 0; i < mCastRates.Length; i++)
        {
            mCastRates[i] = rateArray[i].AsInt / 1000f;
        }
        mInterval = ConfigManager.GetInstance().GetValueConfig()["轰炸触发时间间隔"].AsInt * 1000;
        mWaitSuccessCount = 0;
        mCastCount = 0;

        mSkillJson = ConfigManager.GetInstance().GetSkillConfig(12312);

        mUnitDis = ConfigManager.GetInstance().GetValueConfig()["轰炸单位距离"].AsInt;
        mUnitCount = ConfigManager.GetInstance().GetValueConfig()["轰炸单位个数"].AsInt;
        // The nearest and farthest bomb distances become row counts in units of mUnitDis, using
        // integer division.
        mNearDifference = ConfigManager.GetInstance().GetValueConfig()["轰炸最近距离"].AsInt / mUnitDis;
        mFarDifference = ConfigManager.GetInstance().GetValueConfig()["轰炸最远距离"].AsInt / mUnitDis;
        mIntervalTime = (int)(ConfigManager.GetInstance().GetValueConfig()["轰炸内施放时间间隔"].AsFloat * 1000);

        if (mgr.GetBossInfo() != null)
        {
            // When a boss exists, its attack count sets the number of columns and replaces the
            // configured count.
            mUnitCount = mgr.GetBossInfo().GetAttackNum();
        }

        // Column width: the wall width split evenly into mUnitCount columns.
        mUnitX = mgr.GetMapManager().wallX / mUnitCount;
    }

    public BombingLogicCtr(BombingLogicCtr model)
    {
        mCastTimes = model.mCastTimes;
        mCastRates = model.mCastRates;
        mInterval = model.mInterval;
        mUnitDis = model.mUnitDis;
        mUnitX = model.mUnitX;
        mUnitCount = model.mUnitCount;

        mNearDifference = model.mNearDifference;
        mFarDifference = model.mFarDifference;
        mIntervalTime = model.mIntervalTime;

        mWaitSuccessCount = model.mWaitSuccessCount;
        mCastCount = model.mCastCount;
        mSkillJson = model.mSkillJson;
    }

    public BombingLogicCtr Clone()
    {
        return new BombingLogicCtr(this);
    }

    private string GetBombEventId()
    {
        return string.Format("bomb_{0}", mCastCount);
    }

    public bool Update()
    {
        if (!PVPMgrProvider.Get().GetMgr().GetPvpRule().IsBombModel())
        {
            return false;
        }

        int length = mCastTimes.Length;

        // Past the configured times, waves repeat every mInterval. For example, with times [30000,
        // 60000] and an interval of 20000, the third success count waits for 60000 + 20000 × 2 =
        // 100000. Each call fires at most one wave, so a large time jump is worked off over
        // several calls.
        long targetTime = mWaitSuccessCount < length ? mCastTimes[mWaitSuccessCount] : mCastTimes[length - 1] + mInterval * (mWaitSuccessCount - length + 1);

        if (PVPMgrProvider.Get().GetMgr().GetCurTurnTime() >= targetTime)
        {
            mWaitSuccessCount++;
            return true;
        }
        return false;
    }

    public void Cast(long opTime)
    {
        PVPManager mgr = PVPMgrProvider.Get().GetMgr();
        List<long> disList = new List<long>();

        List<float> xList = new List<float>();

        // Columns are centred on x = 0. For example, 4 columns of width 2 start at -4 and have
        // centres at -3, -1, 1 and 3.
        float startX = -mUnitX * mUnitCount / 2f;


        for (int i = 0; i < mUnitCount; i++)
        {
            xList.Add(startX + mUnitX * i + mUnitX / 2);
        }

        foreach (CarInfo info in mgr.GetFrameHandler().GetRankPlayers())
        {
            if (info.isFinishLine)
            {
                continue;
            }
            // The car's row index. The rows bombed run from near to far ahead of it, with the far
            // end excluded.
            int carGround = (int)info.position.y / mUnitDis;
            for (int i = carGround + mNearDifference; i < carGround + mFarDifference; i++)
            {
                long dis = i * mUnitDis;
                // Rows shared by several cars are added once, and rows at or past the finish line
                // are dropped.
                if (!disList.Contains(dis) && dis < mgr.GetMapManager().GetFinishLine())
                {
                    disList.Add(dis);
                }
            }
        }
        disList.Sort((x, y) => x >= y ? 1 : -1);

        List<Vector3> targetList = new List<Vector3>();
        // Every selected row is combined with every column, giving rows × columns candidate cells.
        foreach (long i in disList)
        {
            foreach (float j in xList)
            {
                Vector3 posTrans = new Vector3(j, i, 0);
                targetList.Add(posTrans);
            }
        }

        // After the last configured ratio, that last ratio is used for every later wave.
        float ratio = mCastCount >= mCastRates.Length ? mCastRates[mCastRates.Length - 1] : mCastRates[mCastCount];

        // Removes cells at random until floor(ratio × count) remain. For example, 20 cells at 0.75
        // leaves 15, so 5 are removed using the frame handler's random source.
        for (int i = targetList.Count - (int)(ratio * targetList.Count); i > 0; i--)
        {
            int dis = mgr.GetFrameHandler().GetRandom().NextInt(targetList.Count);
            targetList.RemoveAt(dis);
        }

        // The warning is broadcast with the final cell positions before the bombs are created.
        EventNotificationCenter.GetInstance().Broadcast("PVP_effect_system_skill_warning", targetList.ToArray());


        foreach (var item in targetList)
        {
            // The skill config loaded in the constructor has to produce a BombSkill through the
            // factory for the cast to succeed.
            BombSkill skill = mgr.GetSkillFactory().CreateSkill(string.Empty, item, mSkillJson,0) as BombSkill;
            skill.SetOpTime(opTime);
            skill.OnStart();
        }

        mCastCount++;
    }

    public void SyncState(SimpleJSON.JSONNode json)
    {
        mWaitSuccessCount = json["bombWaitSuccessCount"].AsInt;
        // Each due wave is cast once, so both counters are restored from the single stored value.
        mCastCount = mWaitSuccessCount;
    }

    public void ToJson(SimpleJSON.JSONNode json)
    {
        json["bombWaitSuccessCount"] = mWaitSuccessCount.ToString();
    }

}
