/*
 * Shows its GameObject only when the platform URL exactly equals one fixed LAN address, and hides
 * it otherwise.
 */
using UnityEngine;

public class LANPackView : MonoBehaviour {

    void Start () {
        bool isActive = PlatformMetaData.Instance.url == "http://192.168.1.100:1801/race_car";
        gameObject.SetActive(isActive);
    }
}
