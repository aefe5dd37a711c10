/*
 * A cmd message with the scalar keys userId and userName.
 */
using SimpleJSON;
using UnityEngine;

public class TestLoginRes : NetCmdTransform
{
    public TestLoginRes() : base()
    {
        
    }
    protected override void SetValue()
    {
		Set("userId", new ValueData(false));
		Set("userName", new ValueData(false));
    }
}
