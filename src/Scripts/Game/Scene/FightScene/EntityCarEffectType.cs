/// <summary>
/// Entity car effect kinds, numbered zero through two in order.
/// </summary>
public enum EntityCarEffectType
{
    frontLight,
    rareLight,
    lightSwitch
}
