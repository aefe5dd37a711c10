// The game's own VoteManger, written from its callers: the support (vote) list of the current final, its vote time and the player's votes left.
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class VoteManger {
    private static VoteManger sInstance;

    /// <summary>
    /// The entries handed out by GetVoteInfoList; the same list object is kept and only its
    /// contents change.
    /// </summary>
    List<VoteInfo> mVoteInfoList = new List<VoteInfo>();
    int mSurplusVoteCount;

    // 投票时间，秒
    public long startTime { get; private set; }
    public long endTime { get; private set; }
    // 投票前是否弹出确认框（可勾选不再提示）
    public bool isOpendTip = true;

    /// <summary>
    /// Reset is tied to the "on_login" broadcast only from the first GetInstance call on, so a
    /// login broadcast before the instance exists clears nothing.
    /// </summary>
    private VoteManger() {
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", Reset);
    }

    public static VoteManger GetInstance() {
        if (sInstance == null) {
            sInstance = new VoteManger();
        }
        return sInstance;
    }

    // 换账号后清空
    void Reset(JSONNode data) {
        mVoteInfoList.Clear();
        mSurplusVoteCount = 0;
        startTime = 0;
        endTime = 0;
        // The confirm prompt is turned back on, so a new account sees it again even if the last
        // one ticked it off.
        isOpendTip = true;
    }

    // get_vote_list / vote_one 的返回: players, voteDate{startTime,endTime}, surplusVoteCount
    public void InitVoteList(JSONNode data) {
        // Clearing and rebuilding makes new VoteInfo objects, so entries taken earlier from
        // GetVoteInfoList no longer match the list; RefreshVoteList keeps them.
        mVoteInfoList.Clear();
        JSONArray players = data["players"].AsArray;
        for (int i = 0; i < players.Count; ++i) {
            mVoteInfoList.Add(new VoteInfo(players[i]));
        }
        SetVoteState(data);
    }

    // 刷新已有的 VoteInfo（界面上的条目持有它们）
    public void RefreshVoteList(JSONNode data) {
        JSONArray players = data["players"].AsArray;
        for (int i = 0; i < players.Count; ++i) {
            // Entries match by userId, and Find takes the first; players missing from the new data
            // stay in the list with their old values, and unknown ones are appended.
            VoteInfo info = mVoteInfoList.Find(v => v.userId == (string)players[i]["userId"]);
            if (info == null) {
                mVoteInfoList.Add(new VoteInfo(players[i]));
            } else {
                info.userName = (string)players[i]["userName"];
                info.voteNum = players[i]["voteNum"].AsInt;
                info.rank = players[i]["rank"].AsInt;
                info.isVote = players[i]["isVote"].AsInt == 1;
            }
        }
        SetVoteState(data);
    }

    /// <summary>
    /// Shared by both list calls, so every list answer also replaces the vote window and the votes
    /// left.
    /// </summary>
    void SetVoteState(JSONNode data) {
        startTime = data["voteDate"]["startTime"].AsLong;
        endTime = data["voteDate"]["endTime"].AsLong;
        mSurplusVoteCount = data["surplusVoteCount"].AsInt;
    }

    public List<VoteInfo> GetVoteInfoList() {
        return mVoteInfoList;
    }

    public int GetSurplusVoteCount() {
        return mSurplusVoteCount;
    }

    public bool IsInVoteTime() {
        // Dividing by 1000 puts the tick in seconds like startTime and endTime; the window
        // includes its start and excludes its end, e.g. start 100, end 200: 199 is in, 200 is out.
        long time = Tools.GetRealTick() / 1000;
        return time >= startTime && time < endTime;
    }

    // 收到 vote_over 消息：取这次比赛的投票结果并显示
    public void GetVoteOverInfo(int code) {
        JSONNode json = new JSONClass();
        json["code"] = new JSONData(code);
        NetManager.GetInstance().Send("get_vote_result", json, OnVoteOverInfo);
    }

    void OnVoteOverInfo(JSONNode data) {
        // ret 0 opens the result screen and ret > 0 shows the server's "net_<ret>" text; below 0
        // nothing is shown here.
        int ret = data["ret"].AsInt;
        if (ret == 0) {
            UIEightcraftGuessResult.Create(data);
        } else if (ret > 0) {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + ret.ToString()));
        }
    }
}
