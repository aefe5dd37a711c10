/*
 * Queues car light effects and plays them in batches. PlayEffect only records a pending count for
 * each effect type. The coroutine started in OnEnable makes repeated passes over all effect types.
 * For each pending type it shows the switch object and the object for that effect, rewinds that
 * object's animation, sets its speed from config and takes one off the count. It then waits for
 * the switch animation to finish, hides everything and waits one frame before the next pass. The
 * child objects named "0" to "3" found in Awake must exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameLightCtr : MonoBehaviour
{
    GameObject mLightFront;
    GameObject mLightRare;
    GameObject mCarSwitch;
    GameObject mShake;

    Dictionary<EntityCarEffectType, bool> mLocks = new Dictionary<EntityCarEffectType, bool>();
    /// <summary>
    /// Pending plays for each effect type. OnEnable fills in every enum value, and PlayEffect's
    /// indexer relies on that having happened.
    /// </summary>
    Dictionary<EntityCarEffectType, int> mLightCountDic = new Dictionary<EntityCarEffectType, int>();

    void Awake()
    {
        mCarSwitch = gameObject.Find("0");
        mLightFront = gameObject.Find("1");
        mLightRare = gameObject.Find("2");
        mShake = gameObject.Find("3");
        mCarSwitch.SetActive(false);
    }

    private void OnEnable()
    {
        mLightFront.SetActive(false);
        mLightRare.SetActive(false);
        mShake.SetActive(false);

        // Each enable sets every type's count back to zero, so effects queued before the object
        // was disabled are dropped. The loop is started again here because deactivating the
        // GameObject stops its coroutines.
        foreach (var item in System.Enum.GetValues(typeof(EntityCarEffectType)))
        {
            mLocks[(EntityCarEffectType)item] = false;
            mLightCountDic[(EntityCarEffectType)item] = 0;
        }
        StartCoroutine(PlayEffectImplLoop());
    }

    public void SwitchEntityCar()
    {

    }

    /// <summary>
    /// Only raises the count, never lowers it. Calling with 3 and then 1 leaves 3, so requests made
    /// before the loop uses them are merged rather than added together.
    /// </summary>
    public void PlayEffect(EntityCarEffectType effectType, int lightCount)
    {
        if (mLightCountDic[effectType] < lightCount)
        {
            mLightCountDic[effectType] = lightCount;
        }
    }

    /// <summary>
    /// The speed comes from the config key "light_anim_" plus the enum name, for example
    /// "light_anim_frontLight", and is 5 when the key is missing.
    /// </summary>
    private void SetLightAnimSpeed(EntityCarEffectType effectType, GameObject obj)
    {
        Animation animCarSwitch = obj.GetComponent<Animation>();
        string effectName = System.Enum.GetName(typeof(EntityCarEffectType), effectType);
        animCarSwitch["car_light_ani"].speed = ConfigManager.GetInstance().GetValueFloat("light_anim_" + effectName, 5f);
    }

    IEnumerator PlayEffectImplLoop()
    {
        Animation carSwitchAnim = mCarSwitch.GetComponent<Animation>();
        while (true)
        {
            // Makes sure the switch object is activated and given its speed only once per pass,
            // when the first pending type is found.
            bool isActive = false;
            foreach (EntityCarEffectType item in System.Enum.GetValues(typeof(EntityCarEffectType)))
            {
                if (mLightCountDic[item] > 0)
                {
                    if (isActive == false)
                    {
                        if (mCarSwitch.activeInHierarchy == false)
                        {
                            mCarSwitch.SetActive(true);
                        }
                        SetLightAnimSpeed(EntityCarEffectType.lightSwitch, mCarSwitch);
                        isActive = true;
                    }
                    GameObject obj = null;
                    // frontLight and rareLight each have their own object; every other type uses
                    // the shake object.
                    switch (item)
                    {
                        case EntityCarEffectType.frontLight:
                            {
                                obj = mLightFront;
                            }
                            break;
                        case EntityCarEffectType.rareLight:
                            {
                                obj = mLightRare;
                            }
                            break;
                        default:
                            {
                                obj = mShake;
                            }
                            break;
                    }
                    obj.SetActive(true);
                    Animation anim = obj.GetComponent<Animation>();
                    anim.Rewind();
                    SetLightAnimSpeed(item, obj);
                    // Each pass uses up one unit, so a count of 3 plays the effect over three
                    // passes in a row.
                    mLightCountDic[item]--;
                }
            }
            if (isActive)
            {
                // Waits one frame, then keeps waiting while the switch animation plays, so the
                // switch clip sets how long a batch lasts, not the light clips.
                yield return 1;
                while (carSwitchAnim.isPlaying)
                {
                    yield return 1;
                }
            }
            //end
            CloseAll();
            // When nothing is pending, this single-frame yield stops the endless loop from
            // spinning within one frame.
            yield return 1;
        }
    }

    /// <summary>
    /// Rewinds the switch animation and hides all four effect objects, so the next pass only turns
    /// back on what is still pending.
    /// </summary>
    void CloseAll()
    {
        Animation anim = mCarSwitch.GetComponent<Animation>();
        anim.Rewind();
        mCarSwitch.SetActive(false);
        anim = mCarSwitch.GetComponent<Animation>();
        anim.Rewind();
        mLightFront.SetActive(false);
        anim = mCarSwitch.GetComponent<Animation>();
        anim.Rewind();
        mLightRare.SetActive(false);
        anim = mCarSwitch.GetComponent<Animation>();
        anim.Rewind();
        mShake.SetActive(false);
    }
}
