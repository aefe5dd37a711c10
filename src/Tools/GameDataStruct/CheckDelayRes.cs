/*
 * A cmd message with the keys t, d and cst, declared in SetValue when the base constructor runs.
 */
using SimpleJSON;
using UnityEngine;

public class CheckDelayRes : NetCmdTransform
{
    public CheckDelayRes() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("t", new ValueData(false));
		Set("d", new ValueData(false));
		Set("cst", new ValueData(false));
    }
}
