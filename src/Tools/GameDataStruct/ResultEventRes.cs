/*
 * A cmd message with the scalar keys force, t and rt, declared in SetValue.
 */
using SimpleJSON;
using UnityEngine;

public class ResultEventRes : NetCmdTransform
{
    public ResultEventRes() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("force", new ValueData(false));
		Set("t", new ValueData(false));
		Set("rt", new ValueData(false));
    }
}
