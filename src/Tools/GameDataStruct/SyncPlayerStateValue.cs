/*
 * Lists the keys of one player's synced state. It covers transform values as in PlayerTransValue,
 * skill and prop records, and the energy and speed-energy timers. It also holds the CarStat
 * counters and PVPCarState flags under the key names those classes write, and buff entries in the
 * BuffArritubeValue layout. SyncStateValue nests it under players.
 */
using SimpleJSON;
using UnityEngine;

public class SyncPlayerStateValue : KeyArray
{
	public SyncPlayerStateValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("id", new ValueData(false));
		Set("vel", new ValueArray());
		Set("hp", new ValueData(false));
		Set("pos", new ValueArray());
		Set("configSpeedLast", new ValueData(false));
		Set("skillSpeedLast", new ValueData(false));
		Set("configSpeed", new ValueData(false));
		Set("circle", new ValueData(false));
		Set("dead", new ValueData(false));
		Set("skillCount", new SkillCountValue(false, false));
		Set("skillCount", new ValueData(false));
		Set("goldenProp", new ValueArray());
		Set("foreverProp", new ValueArray());
		Set("destroyRecord", new ValueData(true));
		Set("isJump", new ValueData(false));
		Set("sp", new ValueData(false));
		Set("spReplyTimeRecord", new ValueData(false));
		Set("speedSp", new ValueData(false));
		Set("speedExpendTimeRecord", new ValueData(false));
		// These counter keys match the names CarStat.ToJson writes.
		Set("gold", new ValueData(false));
        Set("point", new ValueData(false));
		Set("deadCount", new ValueData(false));
		Set("deadTime", new ValueData(false));
		Set("collideObstacle", new ValueData(false));
		Set("circle", new ValueData(false));
		Set("singleCircleTime", new ValueData(false));
		Set("singleCircleLast", new ValueData(false));
		// These flag keys match the names PVPCarState.ToJson writes.
		Set("isFinishLine", new ValueData(false));
		Set("isUnControl", new ValueData(false));
		Set("isStunState", new ValueData(false));
		Set("isForbidJump", new ValueData(false));
		Set("isDead", new ValueData(false));
		Set("blockCount", new ValueData(false));
		Set("blockMark", new ValueData(false));
		Set("speedSkillMark", new ValueData(false));
		Set("comboCount", new ValueData(false));
		Set("buff", new BuffArritubeValue(true, true));
	}
}
