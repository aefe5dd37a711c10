/*
 * Merges a list of buff JSON objects into one running result object and uses that result to
 * compute a car's forward speed each tick. MergeJson passes each buff to MergeClassJson, which
 * skips a buff whose 免疫车 value matches the car type. Otherwise it adds numeric keys together, sets
 * state flags, copies range values and sets the 左右交换 flag. CalSpeed reads the merged values with
 * the car's attributes to move speedY toward a target speed. Its two ref values carry the previous
 * call's added boosts so they can be removed before recomputing, so each car must keep passing the
 * same variables.
 */
using SimpleJSON;
using System;
using UnityEngine;

public class CarAttributeCalInBattle {
	/// <summary>
	/// Created on the first GetInstance call; the public constructor can still make separate
	/// instances.
	/// </summary>
	static CarAttributeCalInBattle sCal;

	public CarAttributeCalInBattle() {
	}

	public static CarAttributeCalInBattle GetInstance() {
		if (sCal == null) {
			sCal = new CarAttributeCalInBattle();
		}
		return sCal;
	}

	// -------------------------Buff
	public void MergeJson(JSONClass result, JSONClass mergeJsons, int carType) {
		// Only the values are merged; the buff keys are ignored.
		for (int i = 0; i < mergeJsons.Count; i++) {
			MergeClassJson(mergeJsons[mergeJsons.GetKey(i)], result, carType);
		}
	}

	public void MergeJson(JSONClass result, JSONArray mergeJsons, int carType) {
		for (int i = 0; i < mergeJsons.Count; i++) {
			MergeClassJson(mergeJsons[i], result, carType);
		}
	}

	private void MergeClassJson(JSONNode itemJson, JSONClass result, int carType) {
		// A missing or zero 免疫车 value never excludes a buff, because it reads as 0.
		if (itemJson["免疫车"].AsInt > 0 && itemJson["免疫车"].AsInt == carType) {
			return;
		}

		// Each of these keys is summed into the result, with missing keys counted as 0; for
		// example, buffs with 前进速度比 0.2 and -0.5 give -0.3.
		MergeItem("前进速度比", itemJson, result);
		MergeItem("左右加速比", itemJson, result);
		MergeItem("左右速度", itemJson, result);
		MergeItem("减速速率", itemJson, result);
		MergeItem("isStun", itemJson, result);
		MergeItem("自身速度比", itemJson, result);
		MergeItem("速度", itemJson, result);
		MergeItem("无法跳跃", itemJson, result);

		// These flags are only ever set to 1, never cleared, so one buff in that state is enough.
		MergeItem("状态", "无法跳跃", itemJson, result);
		MergeItem("状态", "无敌", itemJson, result);
		MergeItem("状态", "禁用技能", itemJson, result);
		// The range node is copied rather than summed, so a later buff with the same state
		// replaces an earlier buff's range.
		MergeItem("状态", "范围吸收", "效果范围", itemJson, result);
		MergeItem("状态", "范围点金", "效果范围", itemJson, result);

		if (itemJson["左右交换"].AsInt > 0) {
			result["左右交换"] = new JSONData(true);
		}
	}

	/// <summary>
	/// The key is always written to the result, even when both values are 0.
	/// </summary>
	private void MergeItem(string aKey, JSONNode itemJson, JSONNode result) {
		float resultValue = result[aKey].AsFloat;
		float itemValue = itemJson[aKey].AsFloat;
		resultValue += itemValue;
		result[aKey] = new JSONData(resultValue);
	}

	private void MergeItem(string aKey, string aStateKey, JSONNode itemJson, JSONNode result) {
		if (itemJson[aKey].Value == aStateKey) {
			result[aStateKey] = new JSONData(1);
		}
	}

	private void MergeItem(string aKey, string aStateKey, string aValueKey, JSONNode itemJson, JSONNode result) {
		if (itemJson[aKey].Value == aStateKey) {
			result[aStateKey] = itemJson[aValueKey];
		}
	}

	// ---------------------------Speed
	/// <returns>The speed.</returns>
	/// <param name="speedY">Speed y.</param>
	/// <param name="offsetTime">Offset time.</param>
	/// <param name="buffJson">根据减速系数计算的结果</param>
	/// <param name="isFinish">Is finish.</param>
	/// <param name="attribute">Attribute.</param>
	public float CalSpeed(float speedY, long offsetTime, 
		JSONNode buffJson, 
		bool isFinish, 
		bool isUnControl, 
		float speedConfigAdd, 
		CarBattleAttribute attribute,
		ref float speedConfigAddLast,
		ref float speedSkillAddLast) {

		// Clamped to [0,1], because the value is used as the fraction of excess speed removed per
		// call.
		float reductionRatios = buffJson["减速速率"].AsFloat;
		reductionRatios = Mathf.Clamp(reductionRatios, 0, 1.0f);
		// 到达终点按照特定的减速系数减速
		if (isFinish) {
			// On the finish line a zero rate becomes 0.01 so the car still slows; for example,
			// speed 10 at rate 0.2 becomes 8. Speeds below 0.1 snap to 0, and the ref values are
			// left unchanged in this branch.
			if (reductionRatios <= 0) {
				reductionRatios = 0.01f;
			}
			speedY -= speedY * reductionRatios;
			if (speedY < 0.1f) {
				speedY = 0;
			}
			return speedY;
		}
			
		// 游戏进行时
		float speedRatio = 1 + buffJson["前进速度比"].AsFloat;
		// Floored at 0, so a merged ratio of -1.5 gives a target of 0 rather than a negative one.
		speedRatio = Mathf.Max(speedRatio, 0);
		if (reductionRatios <= 0) {// .rule中cereate时保证大于0
			reductionRatios = PVPMgrProvider.Get().GetMgr().Rule.GetDefaultSpeedReductionRate();
		}
		float selfSpeedRatio = 1 + buffJson["自身速度比"].AsFloat;
		int absoluteSpeed = buffJson["速度"].AsInt;

		// 计算目标速度, 0-midSpeed * (1+前进速度比) < maxSpeed， 0-maxSpeed 之前的截止判断在性格块+当前速度中已经实现。
		float componentSpeed = attribute.midSpeed * speedRatio;
		// Target = midSpeed × ratio, kept in [0, maxSpeed]; for example, mid 20 and ratio 1.2 give
		// 24, which is cut to a max of 22.
		componentSpeed = Mathf.Min(componentSpeed, attribute.maxSpeed);
		componentSpeed = Mathf.Max(componentSpeed, 0);

		// Removes last call's config and skill additions so acceleration and decay work on the
		// base speed; they are added back below.
		speedY -= speedConfigAddLast;
		speedY -= speedSkillAddLast;
		// 保留当前速度，保证进入低速度保护路线后，不减速
		if (speedY < componentSpeed) {
			if (!isUnControl)
			{
				// offsetTime is in milliseconds; for example, 50 ms at addSpeed 10 and ratio 1
				// adds 0.5. The uncontrolled case also scales this by the rule's collide rate.
				speedY += offsetTime * attribute.addSpeed * selfSpeedRatio / 1000f;
			}else
			{
				speedY += offsetTime * attribute.addSpeed * selfSpeedRatio / 1000f * PVPMgrProvider.Get().GetMgr().Rule.GetCollideAddSpeedRate();
			}
			speedY = speedY < componentSpeed ? speedY : componentSpeed;
		} else if (speedY > componentSpeed) {
			// Removes a fraction of the excess over the target and never drops below it; for
			// example, 30 toward 20 at rate 0.25 gives 27.5.
			float reductionSpeed = (speedY - componentSpeed)*reductionRatios;
			float retainSpeed = speedY - reductionSpeed;
			speedY = retainSpeed > componentSpeed ? retainSpeed : componentSpeed;
		}
		speedY = Mathf.Min(speedY, attribute.maxSpeed);
		speedY = Mathf.Max(speedY, 0);

		// Config speed is added only up to the room left below maxSpeed, but the absolute speed
		// goes on top, so the result can exceed maxSpeed. Both amounts are stored for subtraction
		// on the next call. A zero target adds nothing and resets them.
		if(componentSpeed>0)
		{
			// 当前速度不能大于最大速度
			float speedConfigCanAdd = Mathf.Min(speedConfigAdd, attribute.maxSpeed - speedY);
			speedY += speedConfigCanAdd;
			// 绝对增加速度
			speedY += absoluteSpeed;
			speedConfigAddLast = speedConfigCanAdd;
			speedSkillAddLast = absoluteSpeed;
		}
		else
		{
			speedConfigAddLast = 0;
			speedSkillAddLast = 0;
		}

		return speedY;
	}
}
