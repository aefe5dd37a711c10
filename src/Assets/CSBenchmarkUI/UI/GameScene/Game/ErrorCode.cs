/// <summary>
/// Named server return codes RET_RECONNECT (1201) and RET_IS_BEGIN (1202).
/// </summary>
public enum ErrorCode {
	RET_RECONNECT = 1201,
	RET_IS_BEGIN = 1202
}
