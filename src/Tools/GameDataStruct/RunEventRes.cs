/*
 * A cmd message carrying events in the TurnEventValue layout and player transforms in the
 * PlayerTransValue layout, plus the scalars netTurn, t, rt and d.
 */
using SimpleJSON;
using UnityEngine;

public class RunEventRes : NetCmdTransform
{
    public RunEventRes() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("events", new TurnEventValue(true, false));
		Set("playerTrans", new PlayerTransValue(true, true));
		Set("netTurn", new ValueData(false));
		Set("t", new ValueData(false));
		Set("rt", new ValueData(false));
		Set("d", new ValueData(false));
    }
}
