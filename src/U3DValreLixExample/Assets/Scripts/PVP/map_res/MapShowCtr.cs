/*
 * Runs the pre-race showcase. Create instantiates the prefab under PVPCtrlManager and moves it to
 * y=1000, away from the race. It then opens a UI canvas, computes slot x positions from a config
 * unit, and places one car model per entrant. A car goes into the slot whose x is within 0.2 of
 * the car's own position, and the local player's slot index is given to the camera controller. The
 * camera returns how long the show lasts. Show plays the camera animation and destroys both the
 * canvas and the showcase after that time.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 赛前地图展示
/// </summary>
public class MapShowCtr : MonoBehaviour
{
    [SerializeField]
    private Vector3[] carPosition = new Vector3[4];

    [SerializeField]
    private Camera showCamera;

    //pos    -2 -1 1 2
    private int[] mStartPossX = new int[] { 0, -1, 1, -2, 2 };

    private ShowCameraEventCtr mShowCameraAni;

    private float mMissTime;

    private GameObject mShowUIObj;

    public void CalXPosition()
    {
        // Lazily initialises the config so that CalXPosition also works when called before the
        // rest of the game has loaded it.
        if (!ConfigManager.GetInstance().IsInit())
        {
            ConfigManager.GetInstance().Init();
        }

        for (int i = 0; i < carPosition.Length; i++)
        {
            // Slot i's x is mStartPossX[i % 5] times the configured unit. For example, with 4
            // slots and a unit of 3, the slots are 0, -3, 3 and -6; y and z keep their serialized
            // values.
            carPosition[i].x = mStartPossX[i % mStartPossX.Length] * ConfigManager.GetInstance().GetValueConfig()["开始位置单位X"].AsFloat;
        }
    }

    public static MapShowCtr Create(CarInfo[] cars, string playerId)
    {
        var go = Tools.createGameObject("show_prefab/MapCarShow");
        go.transform.SetParent(PVPCtrlManager.GetInstance().gameObject.transform);
        MapShowCtr ctr = go.GetComponent<MapShowCtr>();
        ctr.Init(cars, playerId);
        return ctr;
    }

    private void Init(CarInfo[] cars, string playerId)
    {
        mShowCameraAni = showCamera.GetComponent<ShowCameraEventCtr>();
        //初始化位置
        gameObject.transform.position = new Vector3(0,1000,0);
        mShowUIObj = UIManager.GetInstance().CreateUI("UI/UICanvasShow");
        //替换UI title
        UIManager.GetInstance().ImageChange(mShowUIObj.c().Find<Image>("name"));
        UIManager.GetInstance().ImageChange(mShowUIObj.c().Find<Image>("AR"));
        CalXPosition();
        Set(cars, playerId);
    }

    public void Set(CarInfo[] cars, string playerId)
    {
        // Returning here leaves mMissTime unset, so a later Show destroys immediately.
        if (cars.Length > carPosition.Length)
        {
            Debug.LogError("赛前展示，车辆数量大于预制的位置数量");
            return;
        }

        // Stays -1 when the player's car matches no slot, and is passed to the camera unchanged.
        int arCarPos = -1;
        for (int i = 0; i < cars.Length; i++)
        {
            GameObject go = ImageResource.LoadUICar(gameObject, cars[i].GetCarId());
            ImageResource.ReplaceCarMaterial(go.c().Find("car_model"), cars[i].GetCarId(), cars[i].materialId);
            for (int j = 0; j < carPosition.Length; j++)
            {
                // Matching by x alone means each car takes the first slot within 0.2. A car
                // matching no slot keeps whatever local position it was loaded with.
                if (Mathf.Abs(carPosition[j].x - cars[i].position.x) < 0.2f)
                {
                  
                    go.transform.localPosition = carPosition[j];
                    if (cars[i].GetPlayerId() == playerId)
                    {
                        arCarPos = j;
                    }

                    break;
                }
            }

        }

        mMissTime = mShowCameraAni.SetAndReturnTime(arCarPos);
    }

    public void Show()
    {
        mShowCameraAni.Show();

        // Both destroys are delayed by the time the camera returned. OnDestroy also removes the
        // canvas, so the UI goes whenever the showcase object is destroyed.
        Destroy(mShowUIObj,mMissTime);
        Destroy(gameObject, mMissTime);
    }

    public void OnDestroy()
    {
        Destroy(mShowUIObj);
    }
}
