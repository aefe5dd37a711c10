/// <summary>Language table row types (the type column); 全部 collects every key.</summary>
public enum LanType
{
    /// <summary>
    /// Being value 0, this is also what default(LanType) gives.
    /// </summary>
    全部 = 0
}
