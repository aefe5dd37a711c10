/*
 * A cmd message with the scalar keys rst and userId.
 */
using SimpleJSON;
using UnityEngine;

public class ReplyReq : NetCmdTransform
{
    public ReplyReq() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("rst", new ValueData(false));
		Set("userId", new ValueData(false));
    }
}
