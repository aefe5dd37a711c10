/*
 * Keeps the player's friend list in sorted order and reacts to friend-related server messages. It
 * is a lazily created singleton, and its constructor subscribes to "on_msg". Messages are
 * therefore handled only after GetInstance has run once. InitFriendList swaps the list for entries
 * parsed from a JSON array. An incoming invite shows a hint whose confirm callback sends
 * "add_friend". A reply to that request triggers "check_be_invited", and that result sets the
 * friend flag in GameData.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;

public class FriendManager {
    private FriendManager() {
        EventNotificationCenter.GetInstance().AddListener<MsgInfo>("on_msg", GetFriendInvite);
    }

    public static FriendManager GetInstance() {
        if (sInstance == null) {
            sInstance = new FriendManager();
        }
        return sInstance;
    }

    private static FriendManager sInstance = null;
    private List<FriendInfo> mFriendList = new List<FriendInfo>();

    public void InitFriendList (JSONNode data) {
		// Clearing first lets a repeated call replace the list instead of appending to it.
		mFriendList.Clear();
        JSONArray friendList = data.AsArray;
        for (int i = 0; i < friendList.Count; i++) {
            FriendInfo friend = new FriendInfo(friendList[i]);
            mFriendList.Add(friend);
        }

        // Sorting after every rebuild means callers of GetFriendList always get the ordered list.
        mFriendList.Sort(SortByState);
    }

    public List<FriendInfo> GetFriendList() {
        return mFriendList;
    }

    /// <summary>
    /// Comparing a2 to a1 gives descending order. For example, states 2 and 1 put the state-2
    /// friend first, and equal states put the higher glory first.
    /// </summary>
    private int SortByState(FriendInfo a1, FriendInfo a2) {
        if (a2.state.CompareTo(a1.state) != 0) {
            return a2.state.CompareTo(a1.state);
        }
        else {
            if (a2.glory.CompareTo(a1.glory) != 0) {
                return a2.glory.CompareTo(a1.glory);
            }
        }

        return 0;
    }

    private void GetFriendInvite(MsgInfo info) {
        // The invite hint and the success popup are suppressed during battle, but the be-invited
        // flag below is still set.
        if (info.GetMsgType() == MsgType.friend_msg && !GameData.GetInstance().isBattle) {
            UIFriendHint.Create((string)info.GetMsgData()["playerName"],
                (string)info.GetMsgData()["playerId"],
                delegate (string targetPlayerId)
                {
                    string cmd = "add_friend";
                    JSONClass sendData = new JSONClass();
                    sendData["friendId"] = targetPlayerId;
                    NetManager.GetInstance().Send(cmd, sendData, Result);
                }, true, ConfigManager.GetInstance().GetText("tip_add_friend"));
        }

        if (info.GetMsgType() == MsgType.friend_add_success && !GameData.GetInstance().isBattle) {
            string name = (string)info.GetMsgData()["playerName"];
            UIPopupInfo.Create(string.Format(ConfigManager.GetInstance().GetText("tip_friend_add_success"), name));
        }

        if (info.GetMsgType() == MsgType.friend_be_invited) {
            GameData.GetInstance().SetFriendState(true);
        }
    }

    private void Result(JSONNode data) {
        UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_success"));
        CheckFInviteState();
    }


    private void CheckFInviteState() {
        string cmd = "check_be_invited";
        JSONClass sendData = new JSONClass();
        NetManager.GetInstance().Send(cmd, sendData, CheckResult);
    }

    private void CheckResult(JSONNode data) {
        // The friend flag becomes true only when "ret" is 0.
        GameData.GetInstance().SetFriendState(data["ret"].AsInt == 0);
    }
}
