/*
 * Test harness for a scene: it sends guest-login and enter-room commands through PVPNetWorkManager
 * and shows the replies in two UI texts. Each command string is both the name of the outgoing
 * command and the EventNotificationCenter key for its reply. Start must therefore run before any
 * reply arrives, and OnDestroy removes the three listeners that Start added. Entries reach the
 * config map only through getLocalConfigFile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;
/// <summary>
/// Test.cs
/// </summary>

public class Test : MonoBehaviour {

    [SerializeField]
    private Text mUsrID;
    [SerializeField]
    private Text mRoomID;

    public static Test mInstance;
	
    /// <summary>
    /// Each of these strings is passed to SendMessage and also used as the listener key for its
    /// reply.
    /// </summary>
    public static readonly string sCmdGuest = "platform.guest"; 
    public static readonly string sCmdEnter = "room.enter"; 
    public static readonly string sCmdBroadcast = "room.broadcast"; 

    private int mMapId;
    private const string CONFIG_FILE_NAME = "GameConfigFile";

    private Dictionary<int, JSONNode> mUserMsgMap;
    private JSONNode mLocalConfigList;
    public Dictionary<string, JSONNode> mAllConfigMap;

    public static long ConvertDateTimeInt(System.DateTime time)
    {
        // The Unix epoch converted to local time. Ticks are 100 ns, so dividing the tick
        // difference by 10^7 gives whole seconds, for example 900,000,000 ticks after the epoch
        // gives 90.
        System.DateTime startTime = TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1, 0, 0, 0, 0));
        long t = (time.Ticks - startTime.Ticks) / 10000000;   //除10000000调整为10位   
        return t;
    }
    
    public Text RoomID {
        get {
            return mRoomID;
        }

    }

    void Start () {

        // Static reference to the latest instance, which each new instance overwrites.
        mInstance = this; 

        EventNotificationCenter.GetInstance().AddListener<JSONNode>(sCmdGuest, ReadLoginMsg);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>(sCmdEnter, ReadRoomMsg);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>(sCmdBroadcast, ReadBroadcast);
    }

    public void ReadLoginMsg(JSONNode netJson)
    {
        mUsrID.text = netJson["result"].ToString();
    }
    
    public void ReadRoomMsg(JSONNode netJson)
    {
        RoomID.text = "Enter Room!!!";
    }

    public void ReadBroadcast(JSONNode netJson)
    {
        // Replaced with an empty map on every broadcast.
        mUserMsgMap = new Dictionary<int, JSONNode>();

        JSONArray jsonData = netJson["result"]["data"].AsArray;
        Debug.Log("1111111111111111111111111111");
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>(sCmdGuest, ReadLoginMsg);
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>(sCmdEnter, ReadRoomMsg);
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>(sCmdBroadcast, ReadBroadcast);
    }

    void getLocalConfigFile(string filename)
    {
        JSONNode jsondata = BJUtility.LoadJsonConfig(filename);
        configfile(filename, jsondata);
    }
    void configfile(string filename, JSONNode jsondata)
    {
        mAllConfigMap.Add(filename, jsondata);
    }
    public void OnClicklogin()
    {
        JSONNode jsonobj = new JSONClass();
        // The cmd field is sent empty, and the command itself goes as the first argument of
        // SendMessage.
        jsonobj["cmd"] = new JSONData(string.Empty);
        jsonobj["params"] = new JSONClass();
        PVPNetWorkManager.GetInstance().SendMessage(sCmdGuest, jsonobj);
    }

    public void OnclickEnterRoom()
    {
        JSONNode jsonobj = new JSONClass();
        jsonobj["cmd"] = new JSONData(string.Empty);
        jsonobj["params"] = new JSONClass();
        // Fixed test values: level is wrapped in JSONData explicitly, while the other two rely on
        // the implicit string conversion.
        jsonobj["params"]["room_id"] = "1";
        jsonobj["params"]["car_type"] = "11";
        jsonobj["params"]["level"] = new JSONData("23");

        PVPNetWorkManager.GetInstance().SendMessage(sCmdEnter, jsonobj);
    }


    


}
