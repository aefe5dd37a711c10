/*
 * Plays a skill animation on demand. Start finds the scene's PVPSkillPlayer and remembers its
 * position. OnClickStart puts it back there and plays its start animation, and OnClickEnd plays
 * its end animation. When 自我演示 is set and the player is not mounted on the UI, a coroutine first
 * moves the player to markObj, either within shotTime or at shotSpeed as 运动参数依据 selects. It then
 * calls OnClickEnd itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SkillEditorController : MonoBehaviour
{

	#region temp
	private PVPSkillPlayer mSkillPlayer;
	public GameObject markObj;
	public float shotTime;
	public float shotSpeed;
	public bool 自我演示 = false;
	public MoveParameter 运动参数依据;
	public enum MoveParameter{
		依据ShotTime,
		依据shotSpeed
	}
    #endregion
	private Vector3 oriPosition;

	// Use this for initialization
    void Start () {
		this.mSkillPlayer = UnityEngine.Object.FindObjectOfType<PVPSkillPlayer>();
		if(this.mSkillPlayer != null)
			this.oriPosition = this.mSkillPlayer.transform.position;
		else
			Debug.LogError("没有找到技能动画的预制件 ");
    }

	public void OnClickStart(){
		if(this.mSkillPlayer == null)
			Debug.LogError("没有找到技能动画的预制件 ");
		else if(this.mSkillPlayer.startAnimCtrl == null)
			Debug.LogErrorFormat("预制件 {0} 没有 开始 动画",this.mSkillPlayer.gameObject.name);
		else{
			this.mSkillPlayer.transform.position = oriPosition;
			this.mSkillPlayer.ExecuteStart();
		}
		if (自我演示 && this.mSkillPlayer.mountPos != SkillPlayerMountPos.ui) {
			StartCoroutine (this.UpdatePlayer ());
		}
    }

	IEnumerator UpdatePlayer(){
		float startTime = Time.time;
		if (this.运动参数依据 == MoveParameter.依据ShotTime) {
			float lastTime = Time.time;
			while (Time.time - startTime < this.shotTime) {
				float deltaTime = Time.time - lastTime;
				lastTime = Time.time;
				Vector3 targetPos = this.markObj.transform.position;
				// The target height is forced to the player's own, so the movement stays
				// horizontal.
				targetPos.y = this.mSkillPlayer.transform.position.y;
				// Each frame moves by the remaining offset divided by the remaining time, times
				// the frame time. For example, 10 units left with 0.5 s remaining and a 0.02 s
				// frame moves 0.4 units, so arrival lands near shotTime.
				Vector3 deltaSpeed = (targetPos - this.mSkillPlayer.transform.position) / (this.shotTime - (Time.time - startTime)) * deltaTime;
				this.mSkillPlayer.gameObject.transform.position += deltaSpeed;
				yield return 1;
			}
		} else {
			float deltaZ = this.shotSpeed * Time.deltaTime;
			// The loop ends only when the player's z reaches the mark's z. Each step waits a frame
			// first, faces the mark, and moves at most shotSpeed times the frame time.
			while (this.mSkillPlayer.transform.position.z < this.markObj.transform.position.z) {
				yield return 1;
				deltaZ = this.shotSpeed * Time.deltaTime;
				this.mSkillPlayer.transform.LookAt (this.markObj.transform);
				Vector3 targetPos = this.markObj.transform.position;
				targetPos.y = this.mSkillPlayer.transform.position.y;
				this.mSkillPlayer.transform.position = Vector3.MoveTowards (this.mSkillPlayer.transform.position, targetPos, deltaZ);
			}
		}
		// Both modes finish by playing the end animation.
		OnClickEnd ();
	}

	public void OnClickEnd(){
		if(this.mSkillPlayer == null)
			Debug.LogError("没有找到技能动画的预制件 ");
		else if(this.mSkillPlayer.endAnimCtrl == null)
			Debug.LogErrorFormat("预制件 {0} 没有 结束 动画",this.mSkillPlayer.gameObject.name);
		else{
			this.mSkillPlayer.ExecuteEnd();
		}
	}
}
