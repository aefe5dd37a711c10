/// <summary>
/// PVP game kinds; WS is the only member, numbered zero.
/// </summary>
public enum PVPGameType
{
    WS
}
