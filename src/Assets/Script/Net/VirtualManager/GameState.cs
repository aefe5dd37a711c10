/// <summary>
/// Game phases in declared order: start is 0 and finish is 4.
/// </summary>
public enum GameState
{
    start,
    waitReady,
    cd,
    run,
    finish
}
