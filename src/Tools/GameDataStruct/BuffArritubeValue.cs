/*
 * A KeyArray with an id key and two further keys named by the strings shown, each holding a
 * ValueData.
 */
using SimpleJSON;
using UnityEngine;

public class BuffArritubeValue : KeyArray
{
	public BuffArritubeValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("id", new ValueData(false));
		Set("时间", new ValueData(false));
		Set("抵挡次数", new ValueData(false));
	}
}
