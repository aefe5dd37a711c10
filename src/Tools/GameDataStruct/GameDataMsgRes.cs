/*
 * A cmd message carrying the scalars t, rt, state and startTime. It also holds gameData in the
 * GameDataValue layout and syncState in the SyncStateValue layout, both built with isArray false.
 */
using SimpleJSON;
using UnityEngine;

public class GameDataMsgRes : NetCmdTransform
{
    public GameDataMsgRes() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("t", new ValueData(false));
		Set("rt", new ValueData(false));
		Set("state", new ValueData(false));
		Set("gameData", new GameDataValue(false, false));
		Set("startTime", new ValueData(false));
		Set("syncState", new SyncStateValue(false, false));
    }
}
