using UnityEngine;


/// <summary>
/// 应用启动
/// </summary>
public class MainApplication : MonoBehaviour
{
  
	// Use this for initialization
	void Start () {
    }
	
	// Update is called once per frame
	void Update () {
    }
}
