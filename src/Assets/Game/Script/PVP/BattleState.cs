/// <summary>Race phases as PVPManager states.</summary>
public static class BattleState
{
    public const PVPManager.PVPState RaceStart = PVPManager.PVPState.run;
}
