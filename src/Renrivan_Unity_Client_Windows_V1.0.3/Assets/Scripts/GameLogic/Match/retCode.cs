/// <summary>
/// Match return codes; Success is zero, the other three lie in the 1100s.
/// </summary>
public enum retCode {
	Success = 0,
	FriendIdIs0 = 1101,
	ReInvited = 1104,
	InviteSelf = 1105
}
