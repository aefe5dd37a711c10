/*
 * A cmd message with the keys rst, cst and userId, each declared in SetValue as a ValueData.
 */
using SimpleJSON;
using UnityEngine;

public class CheckDelayReq : NetCmdTransform
{
    public CheckDelayReq() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("rst", new ValueData(false));
		Set("cst", new ValueData(false));
		Set("userId", new ValueData(false));
    }
}
