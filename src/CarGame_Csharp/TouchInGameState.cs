/// <summary>Touch phase of the race screen; 0 is left for the unset state so the first SetTouchInGameState applies.</summary>
public enum TouchInGameState {
    normal = 1,
    cd,
    run
}
