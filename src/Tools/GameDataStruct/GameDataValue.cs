/*
 * Describes a game's setup as a KeyArray. Rule settings, map, seed and timing are scalar keys, the
 * server uses the ServerAdressValue layout, and players use the PlayerDataValue layout.
 * GameDataMsgRes nests it under gameData.
 */
using SimpleJSON;
using UnityEngine;

public class GameDataValue : KeyArray
{
	public GameDataValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("cmd", new ValueData(false));
		Set("seed", new ValueData(false));
		Set("userId", new ValueData(false));
		Set("ruleType", new ValueData(false));
		Set("isArcade", new ValueData(false));
		Set("map", new ValueData(false));
		Set("gameId", new ValueData(false));
		Set("limitTime", new ValueData(false));
		Set("forbidCountDown", new ValueData(false));
		Set("lifeCount", new ValueData(false));
		Set("endWhenTargetFinish", new ValueData(false));
		Set("limitGold", new ValueData(false));
		Set("forbidBloodLose", new ValueData(false));
		Set("collideObstacleCount", new ValueData(false));
		Set("game_type", new ValueData(false));
		Set("ftfRuleType", new ValueData(false));
		Set("isLoop", new ValueData(false));
		Set("isBomb", new ValueData(false));
		Set("circle", new ValueData(false));
		Set("server", new ServerAdressValue(false, false));
		// players is built with isArray true, unlike server, matching how CountDownRes declares
		// its players key.
		Set("players", new PlayerDataValue(true, false));
		Set("state", new ValueData(false));
	}
}
