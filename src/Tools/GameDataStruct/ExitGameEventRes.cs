/*
 * A cmd message with the scalar keys userId, time, t and rt, all declared in SetValue.
 */
using SimpleJSON;
using UnityEngine;

public class ExitGameEventRes : NetCmdTransform
{
    public ExitGameEventRes() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("userId", new ValueData(false));
		Set("time", new ValueData(false));
		Set("t", new ValueData(false));
		Set("rt", new ValueData(false));
    }
}
