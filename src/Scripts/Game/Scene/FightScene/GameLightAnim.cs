/*
 * Keeps the playback speed of the "car_light_ani" clip on this object's Animation component in
 * step with the public speedRate field. The speed is applied at start and applied again whenever
 * speedRate changes.
 */
using System.Collections;
using UnityEngine;


public class GameLightAnim : MonoBehaviour
{
    public EntityCarEffectType mAnimEffectType;
    public float speedRate = 0.5f;
    float mAnimTime;
    float lastSpeedRate;



    // Use this for initialization
    void Start()
    {
        Animation anim = base.gameObject.GetComponent<Animation>();
        anim["car_light_ani"].speed = speedRate;
        lastSpeedRate = speedRate;
    }

    public void Update()
    {
        // Checking against the cached lastSpeedRate means the Animation lookup and speed write
        // only happen on frames where speedRate was actually changed, for example from the
        // Inspector.
        if (lastSpeedRate != speedRate)
        {
            Animation anim = base.gameObject.GetComponent<Animation>();
            anim["car_light_ani"].speed = speedRate;
            lastSpeedRate = speedRate;
        }
    }

    public IEnumerator PlayOnce()
    {
        while (true)
        {
        }
    }
}
