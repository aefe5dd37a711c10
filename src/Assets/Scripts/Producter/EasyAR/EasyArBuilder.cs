/*
 * Sets the EasyAR key from the app's package identifier, initialises EasyAR and subscribes to
 * target and text events on each AR camera that ARBuilder lists. Whichever event comes first sends
 * one code to callBack and closes scanning. Scanning stays closed until OpenScan is called.
 */
using UnityEngine;
using EasyAR;

[RequireComponent(typeof(EasyARBehaviour))]
public class EasyArBuilder : MonoBehaviour
{
    public EasyARBehaviour easyar;
    public ScanCallBack callBack;
    public bool openScan = true;

    void Awake()
    {
        easyar = GetComponent<EasyARBehaviour>();
        string packageName = Application.identifier;

        // The key must be set before Initialize. Any identifier that is not listed falls through
        // to the final branch.
        if (packageName == "com.rennevan.toy.product.racecar")
        {
            easyar.Key = "YOUR_EASYAR_KEY_RACECAR";
        }
        else if (packageName == "com.rennevan.toy.product.hbsafe")
        {
            easyar.Key = "YOUR_EASYAR_KEY_HBSAFE";
        }
        else if (packageName == "com.rennevan.pvpcar")
        {
            easyar.Key = "YOUR_EASYAR_KEY_PVPCAR";
        }
        else if (packageName == "com.dratarel.toy.pvpcar")
        {
            easyar.Key = "YOUR_EASYAR_KEY_TOY_PVPCAR";
        }
        else if (packageName == "com.rennevan.pvpcar.demo.pvp")
        {
            easyar.Key = "YOUR_EASYAR_KEY_DEFAULT";
        }
        else if (packageName == "com.rennevan.ih.pvpcar")
        {
            easyar.Key = "YOUR_EASYAR_KEY_DEFAULT";
        }
        else
        {
            easyar.Key = "YOUR_EASYAR_KEY_DEFAULT";
        }
        Debug.Log("Use EasyAR Key for id=" + packageName);

        easyar.Initialize();
        foreach (var camera in ARBuilder.Instance.ARCameraBehaviours)
        {
            camera.TargetFound += OnTargetFound;
            camera.TextMessage += OnTextMessage;
        }
    }

    private void OnTargetFound(ARCameraBaseBehaviour arcameraBehaviour, TargetAbstractBehaviour targetBehaviour, Target target)
    {
        Debug.Log("<Global Handler> Found: " + target.Id);
        // The openScan check makes one result per scan session; later detections are dropped while
        // it is false.
        if (openScan && callBack != null)
        {
            openScan = false;
            // Target names are read as integers and printed back, so "007" arrives as "7", and a
            // name that is not numeric throws.
            callBack(int.Parse(target.Name).ToString());
        }
    }

    private void OnTextMessage(ARCameraBaseBehaviour arcameraBehaviour, string text)
    {
        Debug.Log("got text: " + text);
        if (openScan && callBack != null)
        {
            openScan = false;
            callBack(text);
        }

    }

    /// <summary>
    /// 恢复扫描
    /// </summary>
    public void OpenScan()
    {
        // Call this after handling a result to accept the next target or text.
        openScan = true;
    }

    /// <summary>
    /// 关闭扫描
    /// </summary>
    public void StopScan()
    {
        openScan = false;
    }
}
