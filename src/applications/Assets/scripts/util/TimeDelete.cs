using UnityEngine;

public class TimeDelete : MonoBehaviour
{
    public float time = 2f;

	// Use this for initialization
	void Start ()
	{
		// A time of 0 means lifetime equals the attached Animation clip's length. Without an
		// Animation, 0 destroys at the end of the frame.
		if (time == 0f && transform.GetComponent<Animation>() != null)
		{
			time = transform.GetComponent<Animation>().clip.length;
		}
		Destroy(gameObject, time);
	}
	
	// Update is called once per frame
	void Update ()
    {
	}
}
