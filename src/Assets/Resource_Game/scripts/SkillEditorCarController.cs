/*
 * Drives a road car toward +z at a fixed 15 units per second, optionally with sideways drift. Once
 * the car is 2000 units past its start it snaps back and begins a fresh pass, which picks a new
 * random drift.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Skill editor car controller.  控制路上的 车子 从远至近移动，并且循环
/// </summary>
public class SkillEditorCarController : MonoBehaviour {

	/// <summary>
	/// 车辆是否运动
	/// </summary>
	public bool 车辆是否运动;
	public bool 车辆是否左右移动;

	private Vector3 oriPos= new Vector3();
	public float 左右移动速度偏值 = 2;
	// Use this for initialization
	void Start () {
		this.oriPos = this.transform.position;
		if (this.车辆是否运动) {
			StartCoroutine (Move (15));
		}
	}

	private IEnumerator Move(float speed){
		float deltaX = 0;
		if (this.车辆是否左右移动) {
			// The drift is picked once per pass and lies between minus and plus 左右移动速度偏值.
			deltaX = UnityEngine.Random.Range (-左右移动速度偏值, 左右移动速度偏值);
		}
		while (this.transform.position.z < this.oriPos.z + 2000) {
			
			// The drift is applied per frame and is not scaled by frame time. It flips sign when
			// the car is at or beyond x 9 or -9 and still heading outward, which keeps it inside
			// that band.
			if (this.transform.position.x >= 9 && deltaX > 0 || this.transform.position.x <= -9 && deltaX < 0) {
				deltaX = -deltaX;
			}
			this.transform.position += new Vector3 (deltaX, 0, speed * Time.deltaTime);
			yield return 1;
		}
		this.transform.position = this.oriPos;
		StartCoroutine (Move (speed));

	}
}
