/// <summary>
/// Server kinds; ACCOUNT is numbered 1, so zero has no name.
/// </summary>
public enum ServerType {
    ACCOUNT = 1
}
