/// <summary>
/// Shrinks buff JSON against its skill config and expands it back. GetBuffJson keeps "id" plus only
/// the keys whose string value differs from the config for that id and is not "0". RebuildBuff does
/// the reverse in place. It fills every config key that is absent from the buff, or "0", with the
/// config value, and leaves extra buff keys as they are.
/// </summary>
public class BuffInfo
{
    /// <summary>
    /// 获取技能json  
    /// </summary>
    /// <param name="buffData"></param>
    /// <returns></returns>
    public static SimpleJSON.JSONClass GetBuffJson(SimpleJSON.JSONClass buffData)
    {
        int id = buffData["id"].AsInt;
        SimpleJSON.JSONClass outData = new SimpleJSON.JSONClass();
        outData["id"] = id.ToString();

        SimpleJSON.JSONClass skillConfig = ConfigManager.GetInstance().GetSkillConfig(id).AsObject;

        for (int i = 0; i < buffData.Count; i++)
        {
            string name = buffData.GetKey(i);
            // Values are compared as strings, so a buff "时间" of "3" against a config "3" is
            // dropped.
            if (skillConfig[name] != null && (string)skillConfig[name] == (string)buffData[name])
            {
                continue;
            }

            // A "0" is dropped even when the config differs; RebuildBuff then restores the config
            // value for it.
            if ((string)buffData[name] == "0")
            {
                continue;
            }
            outData[name] = buffData[name];
        }
        return outData;
    }

    public static void RebuildBuff(SimpleJSON.JSONClass buffData)
    {
        int id = buffData["id"].AsInt;
        SimpleJSON.JSONClass skillConfig = ConfigManager.GetInstance().GetSkillConfig(id).AsObject;
        for (int i = 0; i < skillConfig.Count; i++)
        {
            string name = skillConfig.GetKey(i);
            // Only keys present in the config are checked, so buff keys the config lacks are never
            // touched.
            if (buffData[name] == null || buffData[name] == (object)"0")
            {
                buffData[name] = skillConfig[name];
            }
        }
    }
}
