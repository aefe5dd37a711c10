/*
 * Global holder for the current PVPManager: Get lazily creates the single provider, SetMgr
 * replaces the manager, GetMgr returns it (null until set), and car skin lookups pass straight to
 * CarManager.
 */
using UnityEngine;
/// <summary>
/// Provide some PVPMgr interface 
/// </summary>
public class PVPMgrProvider
{
    private static PVPMgrProvider sInstance = null;

    private PVPManager mMgr;

    public static PVPMgrProvider Get()
    {
        if (sInstance == null)
        {
            sInstance = new PVPMgrProvider();
        }

        return sInstance;
    }

    public void SetMgr(PVPManager mgr)
    {
        mMgr = mgr;
    }

    public PVPManager GetMgr()
    {
        return mMgr;
    }

    public CarSkinProp GetCarSkinProp(int carId, int matId)
    {
        return CarManager.GetInstance().GetCarSkinProp(carId, matId);
    }
}
