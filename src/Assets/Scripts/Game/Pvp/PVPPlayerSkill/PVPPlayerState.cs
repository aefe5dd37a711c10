/// <summary>
/// Two states in declared order: loop is 0 and end is 1.
/// </summary>
public enum PVPPlayerState
{
    loop,
    end
}
