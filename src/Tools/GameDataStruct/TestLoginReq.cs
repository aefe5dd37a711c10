/*
 * A cmd message with the scalar keys userId and cst.
 */
using SimpleJSON;
using UnityEngine;

public class TestLoginReq : NetCmdTransform
{
    public TestLoginReq() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("userId", new ValueData(false));
		Set("cst", new ValueData(false));
    }
}
