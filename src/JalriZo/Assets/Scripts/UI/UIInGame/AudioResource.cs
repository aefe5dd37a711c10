// The game's own AudioResource, written from its callers: the race girl's voice clips (Audio/GirlAudio/<language>/girl<type>_<event>), by the type of the player's car skill.
using UnityEngine;

public class AudioResource
{
    private const string GIRL_AUDIO_PATH = "Audio/GirlAudio/";

    //连击第 level 档
    public static AudioClip GetGirlComboAudio(int girlType, int level)
    {
        return LoadGirlAudio(girlType, "combo" + level);
    }

    public static AudioClip GetGirlSkillAudio(int girlType)
    {
        return LoadGirlAudio(girlType, "skill");
    }

    public static AudioClip GetGirlPropAudio(int girlType)
    {
        return LoadGirlAudio(girlType, "prop");
    }

    public static AudioClip GetGirlHitAudio(int girlType)
    {
        return LoadGirlAudio(girlType, "hit");
    }

    private static AudioClip LoadGirlAudio(int girlType, string name)
    {
        string path = GIRL_AUDIO_PATH + PlatformMetaData.Instance.language.ToString() + "/girl" + girlType + "_" + name;
        return Resources.Load<AudioClip>(path);
    }
}
