/*
 * A cmd message that declares the keys cst and userId in SetValue, which runs during base
 * construction.
 */
using SimpleJSON;
using UnityEngine;

public class BattleReadyReq : NetCmdTransform
{
    public BattleReadyReq() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("cst", new ValueData(false));
		Set("userId", new ValueData(false));
    }
}
