/*
 * A KeyArray with a scalar turn key and an events ValueArray built with 3.
 */
using SimpleJSON;
using UnityEngine;

public class TurnEventValue : KeyArray
{
	public TurnEventValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("turn", new ValueData(false));
		Set("events", new ValueArray(3));
	}
}
