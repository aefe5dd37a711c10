/// <summary>
/// The two actions an AIActionLogicStruct step can name: jump or turn.
/// </summary>
public enum AIActionType
{
    jump,
    turn
}
