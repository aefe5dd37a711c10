/*
 * Turns drag input into camera orbiting. Horizontal drag yaws the camera around one pivot about
 * world up. Vertical drag pitches it around another pivot about the camera's own right axis.
 */
using UnityEngine;

/// <summary>
/// 控制战斗界面相机的移动
/// 左右移动放大缩小，角度是在 水平方向 和 投影到垂直方向的水平方向 和 垂直方向
/// </summary>
public class TBDCameraMover : MonoBehaviour
{
    public void OnDrag (Vector3 dragPos)
    {
        float deltaZ = Z轴灵敏度 * Time.deltaTime * dragPos.x;
        // Each per-call step is clamped to its speed limit. Yaw has no overall angle bound.
        deltaZ = Mathf.Clamp(deltaZ, -Z轴旋转速度限制, Z轴旋转速度限制);
        float deltaX = X轴灵敏度 * Time.deltaTime * dragPos.y;

        deltaX = Mathf.Clamp(deltaX, -X轴旋转速度限制, X轴旋转速度限制);

        // The pitch step is trimmed so the running total stays within 角度下限 and 角度上限. For example,
        // a total of 4.5 with a step of 1 and an upper limit of 5 becomes a step of 0.5.
        if (X轴旋转角 + deltaX > 角度上限)
        {
            deltaX = 角度上限 - X轴旋转角;
        }
        else if (X轴旋转角 + deltaX < 角度下限)
        {
            deltaX = 角度下限 - X轴旋转角;
        }

        Z轴旋转角 += deltaZ;
        X轴旋转角 += deltaX;
        // 产生Z轴旋转，之后参数都创建在创建在场景1缩放和旋转都是1的情况下
        this.transform.RotateAround(左右旋转中心点.transform.position, Vector3.up, deltaZ);
        // 产生水平轴旋转，限制 在 5 度
        this.transform.RotateAround(上下旋转中心点.transform.position, this.transform.right, deltaX);
    }

    public float Z轴旋转角;
    public float X轴旋转角;

    public float Z轴灵敏度 = 5;
    /// <summary>
    /// The negative default inverts the vertical drag direction.
    /// </summary>
    public float X轴灵敏度 = -5;
    public float 角度下限 = -13f;
    public float 角度上限 = 5f;

    public float X轴旋转速度限制 = 1f;
    public float Z轴旋转速度限制 = 3;

    public GameObject 左右旋转中心点;
    public GameObject 上下旋转中心点;
    // Use this for initialization
    void Start()
    {

    }

}
