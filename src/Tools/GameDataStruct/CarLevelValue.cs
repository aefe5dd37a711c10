/*
 * A KeyArray with the stat keys a, g, hp, sp, re_sp and v, the same names AttributeProp reads.
 * PlayerDataValue nests it under carLevel.
 */
using SimpleJSON;
using UnityEngine;

public class CarLevelValue : KeyArray
{
	public CarLevelValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("a", new ValueData(false));
		Set("g", new ValueData(false));
		Set("hp", new ValueData(false));
		Set("sp", new ValueData(false));
		Set("re_sp", new ValueData(false));
		Set("v", new ValueData(false));
	}
}
