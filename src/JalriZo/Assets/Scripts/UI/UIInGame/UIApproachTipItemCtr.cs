/*
 * Animates one neighbour panel. SetState writes the place, name and distance, then fires an
 * Animator trigger named after the chosen AniKey, but only when the key changes. The thresholds
 * from Set pick the key: a distance outside min to max gives miss, returning to range after a miss
 * gives appear, a new place gives change, a distance above blink gives normal, and anything else
 * gives blink.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIApproachTipItemCtr : MonoBehaviour
{
    /// <summary>
    /// Names are used as trigger strings through ToString, so they must match the Animator's
    /// parameters.
    /// </summary>
    private enum AniKey
    {
        none,
        normal,
        blink,
        miss,
        change,
        appear
    }

    private Text mRankText;
    private Text mNameText;
    private Text mDistanceText;
    private Animator mApproachAni;

    private int mDisMax;
    private int mDisMin;
    private int mDisBlink;
    /// <summary>
    /// Stays -1 until the first SetState, so the first call never counts as a place change.
    /// </summary>
    private int mCurrentRankId = -1;
    private AniKey mCurrentAniKey = AniKey.none;

    void Start()
    {
        mRankText = Gow.c(gameObject).Find<Text>("num");
        mNameText = Gow.c(gameObject).Find<Text>("name");
        mDistanceText = Gow.c(gameObject).Find<Text>("distance");
        mApproachAni = Gow.c(gameObject).Find<Animator>("UIani");
        // The panel starts hidden, and SetState reveals it only for a distance inside the range.
        gameObject.SetActive(false);
    }

    public void Set(int disMax, int disBlink, int disMin)
    {
        mDisMax = disMax;
        mDisBlink = disBlink;
        mDisMin = disMin;
    }


    public void SetState(int carRank, string carName, int carDistance)
    {
        mRankText.text = carRank.ToString();
        mNameText.text = carName;
        mDistanceText.text = carDistance.ToString() + " M";

        AniKey aniKey = AniKey.none;

        // A hidden panel stays hidden, with no trigger, when the distance is out of range.
        if (!gameObject.activeSelf)
        {
            if (carDistance > mDisMax || carDistance < mDisMin)
            {
                return;
            }
            gameObject.SetActive(true);
        }

        // With the front defaults 300/150/80: 200 gives normal, 120 gives blink, 60 gives miss,
        // and then 100 gives appear.
        if (carDistance > mDisMax || carDistance < mDisMin)
        {
            aniKey = AniKey.miss;
        }
        else {
            if (mCurrentAniKey == AniKey.miss) {
                aniKey = AniKey.appear;
            }
            else if (mCurrentRankId != -1 && carRank != mCurrentRankId && mCurrentAniKey != AniKey.change)
            {
                aniKey = AniKey.change;
            }
            else if (carDistance > mDisBlink)
            {
                aniKey = AniKey.normal;
            }
            else {
                aniKey = AniKey.blink;
            }
        }


        // The place is stored even when no trigger fires, so change fires once per place switch.
        mCurrentRankId = carRank;
        if (aniKey != AniKey.none && aniKey != mCurrentAniKey)
        {
            mApproachAni.SetTrigger(aniKey.ToString());
            mCurrentAniKey = aniKey;
        }
    }

    public void Close() {
        // Close plays miss but leaves the object active.
        if (gameObject.activeSelf && mCurrentAniKey != AniKey.miss)
        {
            mApproachAni.SetTrigger(AniKey.miss.ToString());
            mCurrentAniKey = AniKey.miss;
        }
    }
}
