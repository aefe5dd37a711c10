/// <summary>
/// Lazily created single instance that builds one client-send and one server-send message transform
/// when constructed; isOpend reads the config flag isUseCustomNetDataStyle on every access.
/// </summary>
public class NetMsgTransformManager
{

    private static NetMsgTransformManager sInstance;

    public NetMsgTransform clientSendTransfrom;

    public NetMsgTransform serverSendTransfrom;

    public NetMsgTransformManager()
    {
        clientSendTransfrom = new ClientSendMsgTransform();
        serverSendTransfrom = new ServerSendMsgTransform();
    }


    public bool isOpend { get { return ConfigManager.GetInstance().isUseCustomNetDataStyle; } }

    public static NetMsgTransformManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new NetMsgTransformManager();
        }
        return sInstance;
    }
}
