/*
 * Groups the callback signatures shared across the code. For example, StringDelegate carries a
 * user id from a vote row and VoidDelegate carries a refresh callback. Declaring them here lets
 * callers pass callbacks by these named types.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

public class SystemDelegate {
    public delegate void VoidDelegate();
    public delegate void IntDelegate(int value);
    public delegate void TexDelegate(Texture2D tex);
    /// <summary>
    /// Despite its name, it takes a double.
    /// </summary>
    public delegate void FloatDelegate(double value);
    public delegate void NetDelegate(JSONNode json);
    public delegate IEnumerator CoDelegate();
    public delegate void StringDelegate(string str);
    public delegate void LoginDelegate(int loginType, VoidDelegate loginSuccessDel);    
    public delegate void GoDelegate(GameObject go);
    /// <summary>
    /// Has the same signature as GoDelegate but is a separate type, so neither can be assigned to
    /// the other directly.
    /// </summary>
    public delegate void LoadGODelegate(GameObject go);
    public delegate GameObject GoNetDelegate(JSONNode json);
    public delegate void DoubleStrDelegate(string gameEvent, string dataJson);
    public delegate void DoubleIntDelegate(int value, int value2);
    public delegate void BoolIntDelegate(bool value, int value2);
    public delegate void FloatStringDelegate(float value, string value2);
    public delegate void BoolDelegate(bool isBool);
    public delegate bool VoidBoolDelegate();
    public delegate void InitItemDelegate(GameObject itemObj, int realIndex);
}
