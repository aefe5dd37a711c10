/// <summary>
/// Three FTFState values: owenr, member and seek, numbered 0 to 2.
/// </summary>
public enum FTFState
{
	owenr,
	member,
	seek
}
