/// <summary>Battle server game states (PVP.GetGameData state).</summary>
public enum PVPState
{
    GameCanNotJoin = 0,
    GameInPrepare = 1,
    GameInStart = 2,
    GameInFinish = 3
}
