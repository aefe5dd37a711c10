/// <summary>
/// Callback type invoked with a scan's result passed as one string.
/// </summary>
public delegate void ScanCallBack(string result);
