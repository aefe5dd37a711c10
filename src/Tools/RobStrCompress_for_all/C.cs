/*
 * A KeyArray with a scalar key d and a key e holding a ValueArray built with 2.
 */
using SimpleJSON;
using UnityEngine;

public class C : KeyArray
{
	public C(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("d", new ValueData(false));
		Set("e", new ValueArray(2));
	}
}
