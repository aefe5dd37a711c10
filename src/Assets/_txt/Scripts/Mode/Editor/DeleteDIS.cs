using UnityEngine;

public class DeleteDIS : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Destroys the object once its z is more than 200 below the manager's y.
		if (transform.position.z < PVPMgrProvider.Get().GetMgr().y - 200)
        {
            Destroy( this.gameObject);
        }
	}
}
