/*
 * Builds skills from their JSON config and picks random prop skills for cars. CreateSkill chooses
 * the skill class from the config's type and gives each skill an id made of the config id plus a
 * running counter. PropSkillIdRandom first makes sure the car has a count record for its current
 * rank. It then draws a skill weighted by the rank's configured weight minus the times that skill
 * was already given at that rank, and records the pick.
 */
using UnityEngine;


public class PVPSkillFactory
{
    private int mSkillIncId;
    private bool mIsGearOpen;

    public PVPSkillFactory()
    {
    }

    public string GetAndIncSkillId(int skillId)
    {
        // For example, config id 12312 with the counter at 5 gives "12312_5". The counter belongs
        // to this factory instance.
        string id = skillId + "_" + mSkillIncId;
        mSkillIncId++;
        return id;
    }

    public Skill CreateSkill(string castId, Vector3 castPos, SimpleJSON.JSONNode skillJson, int sp, PropLogicModel prop = null)
    {
        int id = skillJson["id"].AsInt;
        int type = skillJson["type"].AsInt;
        string skillId = GetAndIncSkillId(id);
        // Dispatch is on the config's type, not its id. Unknown types fall back to the base Skill.
        switch (type)
        {
            case 12106:
                return new GuideMissileSkill(skillId, castId, castPos, skillJson, sp);

            case 12102:
                return new TsuihikidanSkill(skillId, castId, castPos, skillJson, sp);

            case 12312:
                return new BombSkill(skillId, castPos, skillJson);

            case 12315:
                // The flag flips on every gear creation: the first gear gets true, the second
                // false, and so on.
                mIsGearOpen = !mIsGearOpen;
                return new GearSkill(skillId, castPos, skillJson, mIsGearOpen, prop);
            case 12316:
                return new AttackMissle(skillId, castId, castPos, skillJson);
            default:
                return new Skill(skillId, castId, castPos, skillJson, sp);
        }
    }

    public void PropSkillIdRandom(CarInfo info)
    {
        //获取玩家当前排名
        int rank = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRank(info.GetPlayerId());
        //获取当前权重配置
        TryInitRandomRecord(rank, info);
        SimpleJSON.JSONClass skillRandom = ConfigManager.GetInstance().GetRankSkillRandom(rank).AsObject;

        SimpleJSON.JSONClass cutSkillRandom = new SimpleJSON.JSONClass();

        int randomMax = 0;
        SimpleJSON.JSONClass ci = info.skillCountInfo[rank];
        // Keys come from the car's count record. A weight is the configured value minus the count
        // already given, and only positive weights enter the draw.
        for (int i = 0; i < ci.Count; i++)
        {
            string key = ci.GetKey(i);
            int value = skillRandom[key].AsInt - ci[key].AsInt;
            if (PVPMgrProvider.Get().GetMgr().isConsoleGame)
            {
                // In console games every recorded skill gets the same weight of 10, regardless of
                // counts.
                value = 10;
            }
            if (value > 0)
            {
                randomMax += value;
                cutSkillRandom[key] = new SimpleJSON.JSONData(value);
            }
        }

        // When every weight is spent, a warning is logged and propSkillId stays as it was.
        if (randomMax <= 0)
        {
            Debug.LogWarning("skill random max is " + randomMax);
            return;
        }

        int random = PVPMgrProvider.Get().GetMgr().GetFrameHandler().GetRandom().NextInt(randomMax);

        randomMax = 0;
        // The pick uses cumulative weights. For example, with A at 3 and B at 5, a draw of 3
        // selects A and a draw of 4 selects B.
        for (int i = 0; i < cutSkillRandom.Count; i++)
        {
            randomMax += cutSkillRandom[i].AsInt;
            if (random <= randomMax)
            {
                string key = cutSkillRandom.GetKey(i);
                info.propSkillId = int.Parse(key);
                // The pick is counted, which lowers that skill's weight for the car's next draw at
                // this rank.
                info.skillCountInfo[rank][key] = new SimpleJSON.JSONData(info.skillCountInfo[rank][key].AsInt + 1);
                break;
            }
        }

    }

    /// <summary>
    /// A fresh record has every prop skill of the car set to 0. A rank with no record gets the
    /// fresh one. An existing record is replaced only when every recorded count equals its
    /// configured weight, which means the record is exhausted. An empty record passes that check
    /// too, so it is also replaced.
    /// </summary>
    private void TryInitRandomRecord(int rank, CarInfo info)
    {
        SimpleJSON.JSONClass newInfo = new SimpleJSON.JSONClass();
        for (int i = 0; i < info.GetPropSkills().Count; i++)
        {
            newInfo[info.GetPropSkills()[i].Value] = new SimpleJSON.JSONData(0);
        }
        if (!info.skillCountInfo.ContainsKey(rank))
        {
            info.skillCountInfo[rank] = newInfo;
        }
        else
        {
            bool isSame = true;
            SimpleJSON.JSONClass config = ConfigManager.GetInstance().GetRankSkillRandom(rank).AsObject;
            SimpleJSON.JSONClass cs = info.skillCountInfo[rank];
            for (int i = 0; i < cs.Count; i++)
            {
                string key = info.skillCountInfo[rank].GetKey(i);
                if (info.skillCountInfo[rank][key].AsInt != config[key].AsInt)
                {
                    isSame = false;
                }
            }
            if (isSame)
            {
                info.skillCountInfo[rank] = newInfo;
            }
        }
    }
}
