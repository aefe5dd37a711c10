/*
 * A cmd message with turn counters, lost, id, cTicks and userId as scalars. Its events key is a
 * ValueArray built with 3, the same form TurnEventValue uses.
 */
using SimpleJSON;
using UnityEngine;

public class EventSendReq : NetCmdTransform
{
    public EventSendReq() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("turn", new ValueData(false));
		Set("netTurn", new ValueData(false));
		Set("stTurn", new ValueData(false));
		Set("lost", new ValueData(false));
		Set("events", new ValueArray(3));
		Set("id", new ValueData(false));
		Set("cTicks", new ValueData(false));
		Set("userId", new ValueData(false));
    }
}
