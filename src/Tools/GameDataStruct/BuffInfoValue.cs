/*
 * A KeyArray with the keys id, skillId, endTime and carId. SyncStateValue nests it under buff with
 * isArray set.
 */
using SimpleJSON;
using UnityEngine;

public class BuffInfoValue : KeyArray
{
	public BuffInfoValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("id", new ValueData(false));
		Set("skillId", new ValueData(false));
		Set("endTime", new ValueData(false));
		Set("carId", new ValueData(false));
	}
}
