/// <summary>
/// Event name constant whose string value equals its identifier.
/// </summary>
public static class PVPGameEventType
{
    public const string on_pvp_monitor = "on_pvp_monitor";
}
