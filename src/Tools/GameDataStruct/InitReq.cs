/*
 * A cmd message with the scalar keys userId, gameId and cst.
 */
using SimpleJSON;
using UnityEngine;

public class InitReq : NetCmdTransform
{
    public InitReq() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("userId", new ValueData(false));
		Set("gameId", new ValueData(false));
		Set("cst", new ValueData(false));
    }
}
