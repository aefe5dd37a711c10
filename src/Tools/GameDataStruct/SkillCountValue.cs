/*
 * A KeyArray with the keys 1 to 4, each holding a ValueData built with true rather than false.
 */
using SimpleJSON;
using UnityEngine;

public class SkillCountValue : KeyArray
{
	public SkillCountValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("1", new ValueData(true));
		Set("2", new ValueData(true));
		Set("3", new ValueData(true));
		Set("4", new ValueData(true));
	}
}
