/*
 * Routes "on_msg" broadcasts that matter during PvP. Battle results are applied at once: the bag
 * is updated, the face-to-face streak is set, and an optional popup is shown. Vote-over and
 * battle-request messages go into separate queues, and all other types are ignored. Two
 * coroutines, started on the first login, each take at most one queued message per frame, but only
 * while the player is out of a game or battle and the current UI allows it. Invites are shown one
 * at a time. The UnitTest.OtherTest namespace holds AES helpers that pack the IV around the
 * ciphertext.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnitTest.OtherTest;
/// <summary>
/// pvp中的各种消息
/// </summary>
public class MsgPVPManager : MonoBehaviour
{
    private static MsgPVPManager sInstance;

    private Queue<MsgInfo> mMsgQueue = new Queue<MsgInfo>();

    private Queue<MsgInfo> mMsgVoteQueue = new Queue<MsgInfo>();

    private Coroutine mMsgVoteCycle;

    private Coroutine mMsgCycle;

    private void Awake()
    {
        // The singleton is set in Awake, while the event listeners wait for Start, so messages
        // broadcast before Start are missed.
        sInstance = this;
    }

    public static MsgPVPManager GetInstance()
    {
        return sInstance;
    }

    void Start()
    {
        EventNotificationCenter.GetInstance().AddListener("on_logout", OnLogout);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", OnLogin);
        EventNotificationCenter.GetInstance().AddListener<MsgInfo>("on_msg", OnMsg);
    }

    private void Destroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("on_logout", OnLogout);
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("on_login", OnLogin);
        EventNotificationCenter.GetInstance().RemoveListener<MsgInfo>("on_msg", OnMsg);
    }

    /// <summary>
    /// Only the invite queue is cleared here. If the loops are already running, it returns, so
    /// repeated logins do not start duplicate coroutines.
    /// </summary>
    private void OnLogin(JSONNode data)
    {
        mMsgQueue.Clear();
        if(mMsgCycle != null)
        {
            return;
        }
        mMsgVoteCycle = StartCoroutine(MsgVoteCycle());
        mMsgCycle = StartCoroutine(MsgCycle());
    }

    private void OnLogout()
    {
        // Nulling the handles lets the next OnLogin pass its check and restart both loops.
        StopAllCoroutines();
        mMsgCycle = null;
        mMsgVoteCycle = null;
        mMsgQueue.Clear();
        mMsgVoteQueue.Clear();
    }

    private void OnMsg(MsgInfo msg)
    {
        if (msg.GetMsgType() == MsgType.battle_result)
        {
            var msgData = msg.GetMsgData();
            // Applied whether or not a popup is shown; the bag comes from the message's "setBag"
            // object.
            GameData.GetInstance().GetBagHandler().SetBag(msgData["setBag"].AsObject);

            // The face-to-face streak is updated only when the message carries "ftfstraight".
            if (msgData["ftfstraight"] != null)
            {
                int count = msgData["ftfstraight"].AsInt;
                FaceToFaceManager.GetInstance().SetStrightCount(count);
            }

            string content = ConfigManager.GetInstance().GetText("battle_result_msg");
            int rank = msgData["rank"].AsInt;
            int gameType = msgData["gameType"].AsInt;

            string gameName = string.Empty;
            // Activity games use the name sent in the message; face-to-face and all other types
            // use localized config text.
            if (BT.IsActivityGame((GameType)gameType))
            {
                gameName = msgData["actName"].Value;
            }
            else if (BT.IsFaceToFaceGame((GameType)gameType))
            {
                gameName = ConfigManager.GetInstance().GetText("game_type_ftf_name");
            }
            else
            {
                gameName = ConfigManager.GetInstance().GetText("game_type_pvp");
            }

            // If the template's placeholders don't fit, the exception is swallowed and the
            // unformatted template is shown. {0} receives the game name and {1} the rank.
            try
            {
                content = string.Format(content, gameName, rank);
            }
            catch (System.Exception)
            {
                
            }

            // The popup appears only when "isUnShow" is greater than zero. Either way, a battle
            // result is never queued.
            var isUnShow = msgData["isUnShow"].AsInt > 0;
            if (isUnShow)
            {
                UIPopupInfo.Create(content);
            }
            return;
        }
        else if (msg.GetMsgType() == MsgType.vote_over)
        {
            mMsgVoteQueue.Enqueue(msg);
            return;
        }
        else if (msg.GetMsgType() != MsgType.battle_request)
        {
            return;
        }
        Debug.LogWarning(msg.GetMsgData().ToString());
        mMsgQueue.Enqueue(msg);
    }

    private IEnumerator MsgCycle()
    {
        while (true)
        {
            // While any gate is closed, the queue keeps its messages and nothing is dequeued.
            if (GameData.GetInstance().IsInGame() || GameData.GetInstance().isBattle || !IsCanInviteUI())
            {
                yield return 1;
                continue;
            }

            if (mMsgQueue.Count > 0)
            {
                // The message is removed before the validity check, so an expired invite is
                // dropped for good.
                var peekMsg = mMsgQueue.Dequeue();
                if (peekMsg.IsValid())
                {
                    var msgContent = peekMsg.GetMsgData().AsObject;
                    var inviteHistory = UIPVPInviteHint.Create(peekMsg, SuccessFind);
                    // Blocks this loop until the invite window finishes, so at most one invite is
                    // on screen. The gates are not rechecked while waiting.
                    while (inviteHistory != null && !inviteHistory.IsFinish())
                    {
                        yield return 1;
                    }
                }
            }

            yield return 1;
        }
    }

    private IEnumerator MsgVoteCycle()
    {
        while (true)
        {
            if (GameData.GetInstance().IsInGame() || GameData.GetInstance().isBattle || !IsCanInviteUI())
            {
                yield return 1;
                continue;
            }

            if (mMsgVoteQueue.Count > 0)
            {
                // An expired vote-over message is discarded; a valid one's "code" is handed to
                // VoteManger.
                var peekMsg = mMsgVoteQueue.Dequeue();
                if (peekMsg.IsValid())
                {
                    var msgContent = peekMsg.GetMsgData().AsObject;
                    VoteManger.GetInstance().GetVoteOverInfo(msgContent["code"].AsInt);
                }
            }
            yield return 1;
        }
    }

    /// <summary>
    /// 显示mail 房间比赛确认通知界面
    /// </summary>
    /// <returns></returns>
    private bool IsCanInviteUI()
    {
        // Any mid-layer UI blocks invites. Otherwise, the lower UI's name is compared against a
        // config list that is unescaped and parsed again on every call, every frame.
        if(UIManager.GetInstance().GetMidUI() != null)
        {
            return false;
        }

        var curCanvas = UIManager.GetInstance().GetLowerUI();

        //"复赛不推送列表"
        var notShowMsgList =JSONNode.Parse(JsonUtility.UnEscapeJavascriptString(ConfigManager.GetInstance().GetConfigValues("复赛不推送列表"))) as JSONArray;

        for (int i = 0; i < notShowMsgList.Count; i++)
        {
            if(curCanvas.name == (string)notShowMsgList[i])
                {
                 return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Callback passed to the invite window. Activity types are rewritten to the shared activity
    /// entry. For example, gameType 103 sets "actId" to 3 and opens the entry configured for 100.
    /// This changes the message's own JSON before URLManager opens it.
    /// </summary>
    private void SuccessFind(MsgInfo msgInfo)
    {
        var dataJson = msgInfo.GetMsgData();  

        int gameType = dataJson["gameType"].AsInt;

        var direct = ConfigManager.GetInstance().GetGameDirect(gameType);
        if (BT.IsActivityGame((GameType)gameType))
        {
            dataJson["actId"] = new JSONData(gameType - 100);
            direct = ConfigManager.GetInstance().GetGameDirect(100);
        }

        URLManager.GetInstance().OpenUI(direct, dataJson);
    }

}

namespace UnitTest.OtherTest
{
    //加密的类
    public class AesClass
    {
        //单元测试
        public static void TestAES()
        {
            // Round-trip check: encrypts and decrypts with the same key and logs the decrypted
            // text at error level, so it shows up in the console.
            var data = "hello world";
            var dataEncry = AesEncrypt(data, "YOUR_AES_KEY_16B");
            var dataDecry = AesDecrypt(dataEncry, "YOUR_AES_KEY_16B");
           
            Debug.LogError(dataDecry);
        }

        
        public static byte[] DecryptIV(byte[] data)
        {
            // Rebuilds the 16-byte IV from AesEncrypt's layout. IV bytes 0–7 come from the last 8
            // bytes of the input, and IV bytes 8–15 from the first 8.
            byte[] resultIV = new byte[16];
            for (int i = 0; i < 8; i++)
            {
                resultIV[i] = data[data.Length - 8 + i];
            }
            for (int i = 8; i < 16; i++)
            {
                resultIV[i] = data[i-8];
            }
            return resultIV;
        }

        
        public static byte[] DecryptStr(byte[] data)
        {
            // The ciphertext sits between the two 8-byte IV halves, so it is the input minus 16
            // bytes, starting at offset 8. Input shorter than 16 bytes throws.
            byte[] resultStr = new byte[data.Length-16];
            for (int i = 0; i < resultStr.Length; i++)
            {
                resultStr[i] = data[i + 8];
            }
            return resultStr;
        }

        //加密
        public static string AesEncrypt(string str, string key)
        {
            // Null or empty input returns null. AesManaged generates a fresh IV per call, and the
            // UTF-8 key must be 16, 24 or 32 bytes long.
            if (string.IsNullOrEmpty(str))
                return null;
            System.Security.Cryptography.AesManaged rm = new System.Security.Cryptography.AesManaged()
            {
                Key = System.Text.Encoding.UTF8.GetBytes(key),
                Mode = System.Security.Cryptography.CipherMode.CBC,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,
            };
            var encrypto = rm.CreateEncryptor();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] encryptoBytes = encrypto.TransformFinalBlock(inputBytes, 0, inputBytes.Length);
            // Output layout: IV bytes 8–15, then the ciphertext, then IV bytes 0–7. For example, a
            // 16-byte ciphertext gives 32 bytes: 0–7 hold the IV's second half, 8–23 the
            // ciphertext, and 24–31 the IV's first half; the whole is then Base64-encoded.
            byte[] resultBytes = new byte[encryptoBytes.Length + rm.IV.Length];
            encryptoBytes.CopyTo(resultBytes, 8);
            for (int i = 0; i <= 7; i++)
            {
                resultBytes[resultBytes.Length - 8 + i] = rm.IV[i];
            }
            for (int i = 8; i < rm.IV.Length; i++)
            {
                resultBytes[i-8] = rm.IV[i];
            }
            return System.Convert.ToBase64String(resultBytes, 0, resultBytes.Length);
        }

        //解密
        public static string AesDecrypt(string str, string key)
        {
            // Reverses AesEncrypt: it splits the IV halves and the ciphertext out of the Base64
            // bytes. RijndaelManaged with its default 128-bit block is interchangeable with the
            // AES used for encryption.
            if (string.IsNullOrEmpty(str))
                return null;
            byte[] inputBytes = System.Convert.FromBase64String(str);
            byte[] decryptoBytes = DecryptStr(inputBytes);
            System.Security.Cryptography.RijndaelManaged rm = new System.Security.Cryptography.RijndaelManaged
            {
                Key = System.Text.Encoding.UTF8.GetBytes(key),
                Mode = System.Security.Cryptography.CipherMode.CBC,
                Padding = System.Security.Cryptography.PaddingMode.PKCS7,
                IV = DecryptIV(inputBytes),
            };
            var decrypto =rm.CreateDecryptor();
            byte[] resultBytes = decrypto.TransformFinalBlock(decryptoBytes, 0, decryptoBytes.Length);
            return  System.Text.Encoding.UTF8.GetString(resultBytes);
            }
        }
}
