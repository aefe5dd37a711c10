using UnityEngine;

public class RotateSelf : MonoBehaviour {
	public float rotateSpeed = 5f;
	// Update is called once per frame
	void Update () {
        // Turns around its own up axis by rotateSpeed degrees per second, whatever the frame rate.
        transform.Rotate(transform.up, Time.deltaTime * rotateSpeed);
    }
}
