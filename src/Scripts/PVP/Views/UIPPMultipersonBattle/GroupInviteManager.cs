/*
 * Keeps one instance that handles team invites and polls the server for the current team. Login
 * and logout events reset its shared state, and login starts MsgCycle. MsgCycle shows queued
 * invite messages one at a time when the screen allows. StartGroupPoll runs GroupPolling, which
 * sends group_poll each second and reports results through the caller's delegates until the team
 * ends or StopPoll stops it. It also records when each friend was invited, so invites can be
 * repeated only after a configured wait.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

using SimpleJSON;


public class GroupInviteManager : MonoBehaviour
{
    public static GroupInviteManager sInstance;
    /// <summary>
    /// The keys are user ids and the values are the Tools.GetRealTick reading from when the invite
    /// was sent.
    /// </summary>
    private Dictionary<string, long> mInviteFriendPlayer = new Dictionary<string, long>();
    private Coroutine mPoll;
    
    private UIFriendInvite uiFriendInvite;

    public UIFriendInvite UIFriendInvite
    {
        get { return uiFriendInvite; }
        set { uiFriendInvite = value; }
    }

    private Queue<MsgInfo> mMsgQueue = new Queue<MsgInfo>();
    private Coroutine mMsgCycle;

    public void DestoryInvite()
    {
        uiFriendInvite.CloseUIFriendInvite();
    }

    public bool isInGroup { set; get; }

    private void Awake()
    {
        // The last instance to wake replaces any earlier one in sInstance.
        sInstance = this;
    }
    private void Start()
    {
        EventNotificationCenter.GetInstance().AddListener("on_logout", OnLogout);
        EventNotificationCenter.GetInstance().AddListener<JSONNode>("on_login", OnLogin);
        EventNotificationCenter.GetInstance().AddListener<MsgInfo>("on_msg", OnMsg);
    }

    private void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("on_logout", OnLogout);
        EventNotificationCenter.GetInstance().RemoveListener<JSONNode>("on_login", OnLogin);
        EventNotificationCenter.GetInstance().RemoveListener<MsgInfo>("on_msg", OnMsg);
    }


    public void StartGroupPoll(SystemDelegate.NetDelegate UpdatePoll, SystemDelegate.VoidDelegate OnError, SystemDelegate.VoidDelegate Cancle)
    {
        // A second start is ignored while a poll is still running.
        if (mPoll != null)
        {
            return;
        }

        mPoll = StartCoroutine(GroupPolling(UpdatePoll, OnError, Cancle));
    }


    public void StopPoll()
    {
        if (mPoll != null)
        {
            StopCoroutine(mPoll);
            mPoll = null;
        }

        // Stopping the coroutine skips the reset at the end of GroupPolling, so the flag and the
        // cooldowns are cleared here.
        isInGroup = false;

        mInviteFriendPlayer.Clear();
    }

    public IEnumerator GroupPolling(SystemDelegate.NetDelegate UpdatePoll, SystemDelegate.VoidDelegate OnError, SystemDelegate.VoidDelegate Cancle)
    {
        isInGroup = true;

        mInviteFriendPlayer.Clear();

        while (true)
        {
            NetCommand netCmd = new NetCommand("group_poll");

            yield return StartCoroutine(NetManager.GetInstance().SendImpl(netCmd));
            JSONNode result = netCmd.result;

            // UpdatePoll receives every result before the checks below, including the one that
            // ends polling.
            UpdatePoll(result);
            if (result["group"]["players"].AsArray.Count == 2 && uiFriendInvite != null) //接受邀请时候继续轮询至对方发来轮询
            {
                DestoryInvite();
            }

            int ret = result["ret"].AsInt;
            // In this case the warning depends on whether the current user is the leader.
            // int.Parse needs the user id to be numeric text.
            if (ret == YMRetCode.gm_user_not_in_group)
            {
                OnError();
                if (result["group"]["leaderId"].AsInt == int.Parse(GameData.GetInstance().userId))
                {
                    UIPopupWarn.Create(ConfigManager.GetInstance().GetText("group_cancel"));
                }
                else
                {
                    UIPopupWarn.Create(ConfigManager.GetInstance().GetText("group_user_kick"));
                }
                mPoll = null;
                mInviteFriendPlayer.Clear();
                break;
            }
            
            // A non-leader left alone in the team shows a warning, calls Cancle and stops polling.
            if (result["group"]["leaderId"].AsInt != int.Parse(GameData.GetInstance().userId) && result["group"]["players"].AsArray.Count == 1)
            {
                UIPopupWarn.Create(ConfigManager.GetInstance().GetText("group_no_leader"));
                Cancle();
                break;
            }

            yield return new WaitForSeconds(1);
        }
        
        isInGroup = false;
    }

    void OnLogin(JSONNode data)
    {
        mInviteFriendPlayer.Clear();
        mMsgQueue.Clear();
        isInGroup = false;
        mPoll = null;
        if (mMsgCycle != null)
        {
            return;
        }

        mMsgCycle = StartCoroutine(MsgCycle());
    }

    void OnLogout()
    {
        mInviteFriendPlayer.Clear();
        mMsgQueue.Clear();
        isInGroup = false;
        mPoll = null;

        // This stops every coroutine on this behaviour, so both the poll and MsgCycle end, and
        // their handles are then cleared.
        StopAllCoroutines();
        mMsgCycle = null;
    }

    void OnMsg(MsgInfo msg)
    {
        // Only invite messages are queued, and all other types are dropped.
        if (msg.GetMsgType() != MsgType.invite_msg)
        {
            return;
        }
        Debug.LogWarning("invite start " + msg.GetMsgData());
        mMsgQueue.Enqueue(msg);
    }

    IEnumerator MsgCycle()
    {
        while (true)
        {
            // While in a game, in battle or on a blocked screen, the queue is held and checked
            // again next frame.
            if (GameData.GetInstance().IsInGame() || GameData.GetInstance().isBattle || !IsCanInviteUI())
            {
                yield return 1;
                continue;
            }

            if (mMsgQueue.Count > 0)
            {
                MsgInfo peekMsg = mMsgQueue.Dequeue();
                if (peekMsg.IsValid())
                {
                    JSONClass playerJson = peekMsg.GetMsgData()["player"].AsObject;

                    UIFriendHint friendHint = UIFriendHint.Create(playerJson["userName"], playerJson["userId"],
                        SuccessFind);
                    // Only one hint is shown at a time. The loop waits until the hint finishes or
                    // its object is destroyed, since Unity compares a destroyed object as null.
                    while (friendHint != null && !friendHint.IsFinish())
                    {
                        yield return 1;
                    }
                }
				else
				{
					// An invalid invite is logged and dropped without showing anything.
					Debug.LogWarning (GamePlatform.GetInstance ().GetCurTime() + " invite invalid " + peekMsg.GetMsgData ());
				}
            }
            yield return 1;
        }
    }

    bool IsCanInviteUI()
    {
        // An open mid-layer UI blocks invites, as does a lower UI whose name is in the configured
        // block list. That list is parsed again on every call.
        if (UIManager.GetInstance().GetMidUI() != null)
        {
            return false;
        }

        string curUIName = UIManager.GetInstance().GetLowerUI().name;

        JSONArray jsonArray =
            (JSONArray) JSONNode.Parse(
                JsonUtility.UnEscapeJavascriptString(ConfigManager.GetInstance().GetConfigValues("组队不推送列表")));

        for (int i = 0; i < jsonArray.Count; i++)
        {
            if (curUIName == (string)jsonArray[i])
            {
                return false;
            }
        }

        return true;
    }

    void SuccessFind(string targetPlayerId)
    {
        // Accepting an invite sends group_enter, with the inviter's id as the group id.
        string protocol = "group_enter";
        JSONNode j = new JSONClass();
        j["userId"] = new JSONData(GameData.GetInstance().userId);
        j["groupId"] = new JSONData(targetPlayerId);
        NetManager.GetInstance().Send(protocol, j, Inviteback);
    }

    void Inviteback(JSONNode json)
    {
        int ret = json["ret"].AsInt;
        if (ret == 0)
        {
            UIBuildTeam uiTeam = UIBuildTeam.Create(false, 0);
            uiTeam.AddTeammate(json);
        }
        else if (ret > 0)
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + json["ret"]));
        }
    }

    public void AddInviteFriend(string userId)
    {
        mInviteFriendPlayer[userId] = Tools.GetRealTick();
    }

    public bool IsCanInvite(string userId)
    {
        return GetInviteWaitTime(userId) <= 0;
    }

    public int GetInviteWaitTime(string userId)
    {
        int inviteWaitTime = 0;
        if (mInviteFriendPlayer.ContainsKey(userId))
        {
            // The configured wait minus the elapsed ticks divided by 1000. For example, a wait of
            // 30, a stored tick of 10000 and a current tick of 25000 give 30 - 15 = 15. The result
            // is floored at 0, and unknown users get 0, so they can be invited.
            inviteWaitTime = ConfigManager.GetInstance().GetConfigValues("groupInvitationTime").AsInt -
                             (int) (Tools.GetRealTick() - mInviteFriendPlayer[userId])/1000;
        }

        if (inviteWaitTime < 0)
        {
            inviteWaitTime = 0;
        }
        return inviteWaitTime;
    }
}
