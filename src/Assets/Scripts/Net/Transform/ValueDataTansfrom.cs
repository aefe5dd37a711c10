/*
 * Sets up the message codecs. NetMsgTransform maps command names to transformers and chooses
 * between compact text and plain JSON text, and the client and server subclasses register the
 * request and response transformers. K describes one payload shape as a KeyArray with children b,
 * c and f.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

public class K : KeyArray{
    public K(bool isArray,bool isClassToArray = false):base(isArray,isClassToArray){
        // b holds rows of exactly three values.
        Set("b",new ValueArray(3));
        Set("c",new C(false,false));
        Set("f",new F(true,false));
    }
}

public abstract class NetMsgTransform {
  
    public bool isOpend = false;
    public NetMsgTransform(){
      // Set runs from the base constructor; this works because the dictionary's field initializer
      // has already run by then.
      Set();
    }
    
    protected abstract  void Set();

    protected  void Add(string key,NetCmdTransform cmdTransform){
        cmdTransfrom[key] = cmdTransform;
    }
    
    private Dictionary<string, NetCmdTransform > cmdTransfrom = new Dictionary<string, NetCmdTransform>();

    private bool IsTransfrom(string str){
        if (cmdTransfrom.ContainsKey(str)){
            return true;
        }
        return false;
    }
    public string TransfromToString(JSONNode json){
        // Compact text is used only while the global NetMsgTransformManager switch is on and the
        // cmd is registered; otherwise plain JSON text is returned.
        if (NetMsgTransformManager.GetInstance().isOpend)
        {
            string cmd = json["cmd"];
            if (IsTransfrom(cmd))
            {
                return cmdTransfrom[cmd].ToTransform(json);
            }
        }
        return json.ToString();
    }
    public JSONNode TransfromToJson(string str){
        if (NetMsgTransformManager.GetInstance().isOpend)
        {
            // Text counts as compact only when splitting on ':' gives exactly two parts and the
            // first part is a registered command; anything else is parsed as JSON.
            var arr = str.Split(':');
            if (arr.Length == 2 && IsTransfrom(arr[0]))
            {
                return cmdTransfrom[arr[0]].ToJson(str);
            }
        }
        return JSON.Parse(str);
    }
}

public class ClientSendMsgTransform : NetMsgTransform{
  
    public ClientSendMsgTransform():base(){
    }

    protected override void Set()
    {
       Add("PVP.checkDelay", new CheckDelayReq());
        Add("PVP.testLogin", new TestLoginReq());
        Add("PVP.BattleReady", new BattleReadyReq());

        Add("PVP.init", new InitReq());
        Add("PVP.GetGameData", new GameDataMsgReq());
        Add("PVP.reply", new ReplyReq());
        Add("PVP.Event", new EventSendReq());
    }
}

public class ServerSendMsgTransform : NetMsgTransform
{

    public ServerSendMsgTransform() : base()
    {
    }
    
    protected override void Set()
    {
         Add("PVP.checkDelay", new CheckDelayRes());
        Add("PVP.testLogin", new TestLoginRes());
        Add("PVP.GetGameData", new GameDataMsgRes());
        Add("PVP.heartBeat", new HeartBeatRes());
        Add("PVP.countdown", new CountDownRes());
        Add("PVP.run", new RunEventRes());
        Add("PVP.result", new ResultEventRes());



        Add("PVP.exitEvent", new ExitGameEventRes());
    }
}
