/*
 * Describes the synced room state: turn and timing counters as scalars, buff entries in the
 * BuffInfoValue layout, and each player's state in the SyncPlayerStateValue layout. GameDataMsgRes
 * nests it under syncState.
 */
using SimpleJSON;
using UnityEngine;

public class SyncStateValue : KeyArray
{
	public SyncStateValue(bool isArray, bool isClassToArray = false) : base(isArray, isClassToArray)
	{
		Set("startTime", new ValueData(false));
		Set("mapCount", new ValueData(false));
		Set("netTurn", new ValueData(false));
		Set("turn", new ValueData(false));
		Set("randomCount", new ValueData(false));
		Set("bombWaitSuccessCount", new ValueData(false));
		Set("opTime", new ValueData(false));
		Set("buff", new BuffInfoValue(true, true));
		Set("players", new SyncPlayerStateValue(true, false));
	}
}
