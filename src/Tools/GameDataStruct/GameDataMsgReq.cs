/*
 * A cmd message with the keys cst and userId, the same pair BattleReadyReq declares.
 */
using SimpleJSON;
using UnityEngine;

public class GameDataMsgReq : NetCmdTransform
{
    public GameDataMsgReq() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("cst", new ValueData(false));
		Set("userId", new ValueData(false));
    }
}
