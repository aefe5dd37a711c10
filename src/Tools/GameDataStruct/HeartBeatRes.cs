/*
 * A cmd message with the scalar keys t, roomId and rt, declared in SetValue during base
 * construction.
 */
using SimpleJSON;
using UnityEngine;

public class HeartBeatRes : NetCmdTransform
{
    public HeartBeatRes() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("t", new ValueData(false));
		Set("roomId", new ValueData(false));
		Set("rt", new ValueData(false));
    }
}
