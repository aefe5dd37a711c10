using UnityEngine;

/// <summary>
/// Exposes an Animation reference assigned through the serialized field in the Unity inspector.
/// </summary>
public class PVPViewPlayer : MonoBehaviour
{
	[SerializeField]public Animation normal;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

}
