/// <summary>Names of the battle's view events.</summary>
public static class BattleCultureConst
{
    /// <summary>
    /// Each constant's value equals its own name, so the broadcast string and the identifier read
    /// alike.
    /// </summary>
    public const string PVP_effect_prop_trigger = "PVP_effect_prop_trigger";
    public const string PVP_effect_collide = "PVP_effect_collide";
    public const string PVP_effect_skill_start = "PVP_effect_skill_start";
    public const string PVP_effect_skill_cast = "PVP_effect_skill_cast";
    public const string PVP_effect_dead = "PVP_effect_dead";
    public const string PVP_effect_revival = "PVP_effect_revival";
    public const string PVP_effect_finish_line = "PVP_effect_finish_line";
    public const string PVP_net_confirm = "PVP_net_confirm";
    /// <summary>
    /// Note the capital C in buff_Cast; listeners must match this exact casing.
    /// </summary>
    public const string PVP_effect_buff_Cast = "PVP_effect_buff_Cast";
    public const string PVP_effect_buff_end = "PVP_effect_buff_end";
    public const string PVP_effect_skill_invalid = "PVP_effect_skill_invalid";
}
