/// <summary>
/// One AI action step: its action, turn speed and stillTurn count.
/// </summary>
public struct AIActionLogicStruct
{
    public AIActionType action;
    public float turnSpeed;
    public int stillTurn;
}
