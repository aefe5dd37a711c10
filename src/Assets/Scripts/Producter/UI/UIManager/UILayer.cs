/// <summary>
/// Screen layers; none (zero) puts screens under UIManager's own transform.
/// </summary>
public enum UILayer
{
    none
}
