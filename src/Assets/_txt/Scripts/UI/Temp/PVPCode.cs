/// <summary>
/// PVP result codes, where Success is zero.
/// </summary>
public enum PVPCode
{
    Success = 0
}
