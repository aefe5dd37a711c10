/// <summary>
/// Area parameter values; its single member is explicitly numbered zero.
/// </summary>
public enum AreaTypeParam
{
    空 = 0
}
