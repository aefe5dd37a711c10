/// <summary>
/// Two states in declared order: sShooting is 0 and sBoom is 1.
/// </summary>
public enum DemoState
{
    sShooting,
    sBoom
}
