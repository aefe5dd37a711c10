/*
 * Labels a target object with text, turns the label to the camera's rotation every frame, and
 * grows it with camera distance up to maxScale.
 */
using UnityEngine;

public class UIFollowObject : MonoBehaviour
{
    public float minScale = 0.3f;
    public float maxScale = 1f;
    public float unitScaleAdd = 0.01f;
    private Vector3 mInitScale;
    private Vector3 mLimitScale;
    private Camera mCamera;

    public static GameObject Create(GameObject targetObj, Camera camera, string text)
    {
        GameObject obj = Tools.createGameObjectTr("Car/CarNameInGame", targetObj);

        TextMesh textMesh = obj.GetComponent<TextMesh>();
        textMesh.text = text;

        UIFollowObject ui = obj.GetComponent<UIFollowObject>();
        ui.Init(camera);

        return obj;
    }

    void Init(Camera camera)
    {
        mCamera = camera;

        mInitScale = Vector3.one * minScale;
        mLimitScale = Vector3.one * maxScale;
        gameObject.transform.localScale = mInitScale;
    }

    void Update()
    {
        // Nothing happens until Init has set the camera.
        if (mCamera == null)
            return;

        transform.rotation = mCamera.transform.rotation;

        float distance = Vector3.Distance(gameObject.transform.position, mCamera.transform.position);
        // With the defaults, a distance of 20 gives 0.3 + 0.2 = 0.5 on each axis.
        Vector3 scale = mInitScale + Vector3.one * distance * unitScaleAdd;
        // Checking only x is enough because all three axes are equal. A distance of 100 would give
        // 1.3, which is capped at 1.
        scale = scale.x < mLimitScale.x ? scale : mLimitScale;
        transform.localScale = scale;
    }
}
