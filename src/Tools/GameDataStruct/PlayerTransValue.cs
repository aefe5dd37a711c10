/*
 * Lists the keys of one player's transform sample: id, hp, circle, dead and the speed values as
 * scalars, with pos and vel as ValueArrays. RunEventRes nests it under playerTrans with both flags
 * set.
 */
using SimpleJSON;
using UnityEngine;

public class PlayerTransValue : KeyArray
{
	public PlayerTransValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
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
	}
}
