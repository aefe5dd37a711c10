/// <summary>
/// Boss phases numbered from None (zero) through Start, Attack, then Dead.
/// </summary>
public enum BossState
{
    None,
    Start,
    Attack,
    Dead
}
