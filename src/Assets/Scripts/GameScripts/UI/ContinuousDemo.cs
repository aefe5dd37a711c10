// The game's own ContinuousDemo, written from its callers: the code scanner that the scan screens put on the UI camera. It films with the phone's camera from its Start until ClickBack or its end; while the scan is open, the first code the camera sees goes to callback and the scan closes until OpenScan.
using UnityEngine;
using UnityEngine.UI;
using EasyAR;

public class ContinuousDemo : MonoBehaviour
{
    //识别到码时回调
    public SystemDelegate.StringDelegate callback;

    //显示摄像头画面
    public RawImage Image;

    //是否正在扫描
    public bool openScan = false;

    private CameraDevice mCamera;

    void Start()
    {
        mCamera = new CameraDevice();
        mCamera.TextMessage += OnTextMessage;
        mCamera.Start();
        OpenScan();
    }

    void OnDestroy()
    {
        StopCamera();
    }

    private void OnTextMessage(string text)
    {
        if (openScan && callback != null)
        {
            openScan = false;
            callback(text);
        }
    }

    public void OpenScan()
    {
        openScan = true;
    }

    public void StopScan()
    {
        openScan = false;
    }

    //离开扫描界面：关掉扫描和摄像头，放开画面
    public void ClickBack()
    {
        StopScan();
        StopCamera();
        Image = null;
    }

    private void StopCamera()
    {
        if (mCamera != null)
        {
            mCamera.Stop();
            mCamera = null;
        }
    }
}
