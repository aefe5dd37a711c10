/*
 * A KeyArray with two scalar keys, g and k.
 */
using SimpleJSON;
using UnityEngine;

public class F : KeyArray
{
	public F(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("g", new ValueData(false));
		Set("k", new ValueData(false));
	}
}
