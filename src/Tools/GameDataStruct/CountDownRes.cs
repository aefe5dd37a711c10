/*
 * A cmd message with the scalar keys cd, t, roomId, gameStartTime and rt, plus players, whose
 * entries follow the PlayerDataValue layout with isArray set.
 */
using SimpleJSON;
using UnityEngine;

public class CountDownRes : NetCmdTransform
{
    public CountDownRes() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("cd", new ValueData(false));
		Set("t", new ValueData(false));
		Set("roomId", new ValueData(false));
		Set("gameStartTime", new ValueData(false));
		Set("players", new PlayerDataValue(true, false));
		Set("rt", new ValueData(false));
    }
}
