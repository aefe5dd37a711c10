// The game's own TextRoll, written from its callers: a message on a Text that, when wider than its parent, scrolls right to left through it and comes in again from the right.
using UnityEngine;
using UnityEngine.UI;

public class TextRoll : MonoBehaviour
{
    //每秒移动的距离
    public float speed = 100f;

    private Vector3 mStartPos;
    private float mRollTime;
    private bool mIsRoll = false;

    public void SetMsg(string msg)
    {
        GetComponent<Text>().text = msg;
    }

    public void StartRoll()
    {
        // The start position is whatever local position the text has when rolling begins.
        mStartPos = transform.localPosition;
        mRollTime = 0;
        mIsRoll = true;
    }

    public void StopRoll()
    {
        // Restores the start position only if a roll was running, since mStartPos is unset
        // otherwise.
        if (mIsRoll)
        {
            transform.localPosition = mStartPos;
        }
        mIsRoll = false;
    }

    //滚动一遍的时间，放得下时为 0
    public float GetRollOnceTime()
    {
        if (GetTextWidth() <= GetViewWidth())
        {
            return 0;
        }
        // For example, ten ASCII characters at fontSize 20 are 100 wide; in a 60-wide view at
        // speed 100 one pass takes (100 + 60) / 100 = 1.6 seconds.
        return (GetTextWidth() + GetViewWidth()) / speed;
    }

    void Update()
    {
        if (!mIsRoll || GetRollOnceTime() <= 0)
        {
            return;
        }
        mRollTime += Time.deltaTime;
        float textWidth = GetTextWidth();
        // With text 100 and view 60, offset cycles over 0 to 160: at 40 the text sits 40 left of
        // start; at 130 it sits 130 - 160 = -30, i.e. 30 right of start, sliding back in.
        float offset = (mRollTime * speed) % (textWidth + GetViewWidth());
        Vector3 pos = mStartPos;
        //先向左移出，再从右边进来回到起点
        pos.x -= offset <= textWidth ? offset : offset - textWidth - GetViewWidth();
        transform.localPosition = pos;
    }

    //半角字符算半个字宽
    private float GetTextWidth()
    {
        Text text = GetComponent<Text>();
        float width = 0;
        foreach (char c in text.text)
        {
            // An estimate from fontSize, not font metrics: characters below 128 count half a size,
            // all others a full size.
            width += c < 128 ? text.fontSize * 0.5f : text.fontSize;
        }
        return width;
    }

    private float GetViewWidth()
    {
        RectTransform view = transform.parent != null ? transform.parent.GetComponent<RectTransform>() : null;
        if (view == null)
        {
            view = GetComponent<RectTransform>();
        }
        // sizeDelta.x equals the width only when the anchors do not stretch horizontally.
        return view == null ? 0 : view.sizeDelta.x;
    }
}
