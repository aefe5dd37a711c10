using SimpleJSON;

/// <summary>A row of game_config_battle_guide (a guided battle).</summary>
public class NGConfig
{
    private JSONNode mConfigJson;

    public NGConfig(JSONNode configJson)
    {
        mConfigJson = configJson;
    }
}
