/// <summary>
/// Lazily creates one shared instance, which passes region refresh JSON results to the handler
/// assigned to regionRefresh.
/// </summary>
public class RegionManager
{
    private static RegionManager sInstance;
    public SystemDelegate.NetDelegate regionRefresh;


    public RegionManager()
    {
    }

    public static RegionManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new RegionManager();
        }

        return sInstance;
    }

    public void RegionRefresh(SimpleJSON.JSONNode result)
    {
        // With no handler assigned, the result is silently dropped instead of throwing.
        if (regionRefresh != null)
        {
            regionRefresh(result);
        }
    }
}
