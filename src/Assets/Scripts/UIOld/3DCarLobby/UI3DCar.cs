/*
 * Orbits a camera around a car model: while the left mouse button is held, mouse movement changes
 * yaw and pitch, and the camera sits 13 units from the car, facing it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static SystemDelegate;
using EasyAR;

public class UI3DCar : MonoBehaviour
{
    public Transform camera3D;
    public Transform car3D;

    float x;//屏幕坐标x方向偏移量
    float y;//屏幕坐标y方向偏移量

    float speed = 130f;//灵敏度

    void Start()
    {

    }

    void Update()
    {
        // The button is checked every frame, so the angles only build up while dragging.
        if (Input.GetMouseButton(0))
        {
            LogicUpdataCamera3D();
        }
    }

    /// <summary>
    /// Spawns the scan prefab through the UI manager, then runs Init on its component.
    /// </summary>
    public static UI3DCar Create(int id)
    {
        GameObject uiObj = UIManager.GetInstance().CreateUI("UI/UIScan/UIScanCar");
        UI3DCar ui3DCar = uiObj.GetComponent<UI3DCar>();
        ui3DCar.Init(id);

        return ui3DCar;

    }

    void Init(int id)
    {
    }

    void ShowCar3D()
    {
        x = -20f;//初始化偏移量为默认观察视角
        y = -50f;
        LogicUpdataCamera3D();
    }

    void LogicUpdataCamera3D()
    {

        // x为横平面（绕Y轴）的偏移量  该值也可视为绕Y轴的偏移量
        x += Input.GetAxis("Mouse X") * speed * Time.deltaTime;//随时间变化
        // y为竖平面（绕x轴）的偏移量  该值也可视为绕X轴的偏移量
        y += Input.GetAxis("Mouse Y") * speed * Time.deltaTime;

        //求得摄像机朝向（向量）
        Quaternion rotation = Quaternion.Euler(y, x, 0f);
        //相机的自身旋转量（y,x）映射到变换坐标系的世界物体右前上朝向旋转向量上
        //求得相机向量对应到世界三轴坐标的向量值（朝向向量）
        Vector3 t_dir = rotation * Vector3.forward;

        // With x and y both 0, the direction is world forward, putting the camera 13 units along
        // +Z from the car.
        camera3D.position = t_dir * 13f + car3D.transform.position;//将朝向向量扩大13倍（相机远近（缩放））加上中心坐标（相机位移）
        camera3D.LookAt(car3D.transform.position);//始终观察中心点
    }
}
