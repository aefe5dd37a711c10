// The game's own ContinuousDemo, written from its callers: the barcode scanner put on the UI camera by the scan screens. There is no camera here, so it never recognizes anything and never calls callback: a plain stand-in that lets the scan screens run.
using UnityEngine;
using UnityEngine.UI;

public class ContinuousDemo : MonoBehaviour
{
    //识别到码时回调
    public SystemDelegate.StringDelegate callback;

    //显示摄像头画面
    public RawImage Image;

    //是否正在扫描
    public bool openScan = false;

    void Start()
    {
        OpenScan();
    }

    public void OpenScan()
    {
        openScan = true;
    }

    public void StopScan()
    {
        openScan = false;
    }

    //离开扫描界面：关掉扫描，放开画面
    public void ClickBack()
    {
        StopScan();
        Image = null;
    }
}
