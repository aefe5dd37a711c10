// The game's own ShowCameraEventCtr, written from its callers: the pre-race show camera's animation, which ends on the player's car.
using UnityEngine;

public class ShowCameraEventCtr : MonoBehaviour
{
    //动画名前缀，后接玩家车的位置
    public string clipPrefix = "show_camera_";
    //没有动画时的展示时间
    public float showTime = 3f;

    private string mClipName;

    //选好停在 carPos 位置的动画，返回展示时间
    public float SetAndReturnTime(int carPos)
    {
        mClipName = clipPrefix + Mathf.Max(0, carPos);
        Animation anim = GetComponent<Animation>();
        AnimationClip clip = anim == null ? null : anim.GetClip(mClipName);
        return clip == null ? showTime : clip.length;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Animation anim = GetComponent<Animation>();
        if (anim != null && anim.GetClip(mClipName) != null)
        {
            anim.Play(mClipName);
        }
    }
}
