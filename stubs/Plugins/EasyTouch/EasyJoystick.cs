// Stand-in for EasyTouch's EasyJoystick, written for this project from the scripts' calls; not the real
// library. Nothing is drawn or touched: the stick's value is whatever was last set (-1..1 on each axis).
using UnityEngine;

public class EasyJoystick : MonoBehaviour
{
    Vector2 mAxis;

    public Vector2 JoystickAxis
    {
        get { return mAxis; }
        set { mAxis = new Vector2(Mathf.Clamp(value.x, -1f, 1f), Mathf.Clamp(value.y, -1f, 1f)); }
    }
}
