/*
 * Stores a light's intensity and rotation so they can be captured from mapLight and later applied
 * to any given Light.
 */
using UnityEngine;

public class MapLightProp : MonoBehaviour
{
    //新增 光强度 灯光Euler 
    public Vector3 lightEularAngles;
    public float intensity;
    public Light mapLight;

    public void SaveLightData()
    {
        intensity = mapLight.intensity;
        lightEularAngles = mapLight.transform.eulerAngles;
    }

    /// <summary>
    /// The parameter shadows the field, so the data goes to the passed light, not necessarily
    /// mapLight.
    /// </summary>
    public void LoadLightData(Light mapLight)
    {
        mapLight.intensity = intensity;
        mapLight.transform.eulerAngles = lightEularAngles;
    }
}
