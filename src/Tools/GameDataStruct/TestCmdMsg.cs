/*
 * Builds a cmd message directly on CmdTransfrom, without SetValue, with one key, a, holding a
 * ValueData built with true.
 */
using SimpleJSON;
using UnityEngine;

public class TestCmdMsg : CmdTransfrom
{
    public TestCmdMsg() : base("cmd")
    {
		Set("a", new ValueData(true));
    }
}
