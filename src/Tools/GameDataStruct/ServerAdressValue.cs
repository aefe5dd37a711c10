/*
 * A KeyArray with the scalar keys ip and port. GameDataValue nests it under server.
 */
using SimpleJSON;
using UnityEngine;

public class ServerAdressValue : KeyArray
{
	public ServerAdressValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("ip", new ValueData(false));
		Set("port", new ValueData(false));
	}
}
