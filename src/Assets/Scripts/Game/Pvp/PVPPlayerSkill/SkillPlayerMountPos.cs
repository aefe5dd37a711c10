/// <summary>
/// Three mount positions: ui is 0, away远方 is 1 and car车 is 2.
/// </summary>
public enum SkillPlayerMountPos
{
    ui,
    away远方,
    car车
}
