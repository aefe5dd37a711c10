/// <summary>
/// Special state flags: unknown is zero, opend is one.
/// </summary>
public enum SpecialStateType {
    unknown,
    opend
}
