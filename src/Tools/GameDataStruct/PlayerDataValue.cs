/*
 * Lists the keys of one player entry. Identity, car and material, group, skill and robot flags are
 * scalars; propSkills, pos and vel are ValueArrays; and carLevel is a nested CarLevelValue.
 * CarBattleAttribute.Init reads several of these keys, such as carId, carMaterial, groupId,
 * skillId, real, robot and propSkills.
 */
using SimpleJSON;
using UnityEngine;

public class PlayerDataValue : KeyArray
{
	public PlayerDataValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("name", new ValueData(false));
		Set("real", new ValueData(false));
		Set("carId", new ValueData(false));
		Set("userState", new ValueData(false));
		Set("isRobot", new ValueData(false));
		Set("isEntity", new ValueData(false));
		Set("userId", new ValueData(false));
		Set("nameCount", new ValueData(false));
		Set("carKey", new ValueData(false));
		Set("propSkills", new ValueArray());
		Set("usedCount", new ValueData(false));
		Set("carName", new ValueData(false));
		Set("carMaterial", new ValueData(false));
		Set("first", new ValueData(false));
		Set("carLevel", new CarLevelValue(false, false));
		Set("groupId", new ValueData(false));
		Set("skillId", new ValueData(false));
		Set("pos", new ValueArray());
		Set("robot", new ValueData(false));
		Set("vel", new ValueArray());
	}
}
