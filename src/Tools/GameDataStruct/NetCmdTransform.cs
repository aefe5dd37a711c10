/*
 * The base for cmd messages. After CmdTransfrom is built with cmd, the constructor calls the
 * virtual SetValue, which subclasses override to declare their keys.
 */
using SimpleJSON;
using UnityEngine;

public class NetCmdTransform : CmdTransfrom
{
    public NetCmdTransform(): base("cmd")
    {
        // The override runs before the subclass constructor body, so it cannot rely on anything
        // that body sets.
        SetValue();
    }
    protected virtual void SetValue()
    {

    }
}
