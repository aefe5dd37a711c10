/*
 * Runs the vote screen for the semifinal or final. Create instantiates the prefab and runs Init,
 * which wires the buttons, hooks RequestRank to the UIComponent focus callback and sends the first
 * vote-list request. Every reply, including the one after a vote, lands in GetRankList. The first
 * successful reply fills VoteManger, builds a sorted wrap list and starts the countdown; later
 * replies refresh VoteManger and re-render the existing rows. UIEightcraftSupportItem shows one
 * candidate, passes votes back through SendVote, and plays a sound and effect when its entry
 * becomes voted.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using SimpleJSON;
using Assets.UI;

public class UIEightcraftSupport : MonoBehaviour {
    
    GameObject mRankList;
    GameObject mRankItem;
    GameObject mSelfRankItem;
    Text mCountDownText;

    /// <summary>
    /// Stays false until the first successful reply and decides whether a reply builds the list or
    /// refreshes it.
    /// </summary>
    bool mHasInit = false;

    /// <summary>
    /// Sorted snapshot backing the wrap list; OnActItemRender indexes into it by row.
    /// </summary>
    List<VoteInfo> mRankInfoList = new List<VoteInfo>();
    public static UIEightcraftSupport Create() {
        GameObject go = UIManager.GetInstance().CreateUI("UI/Eightcraft/EightcraftSupport");
        UIEightcraftSupport script = go.GetComponent<UIEightcraftSupport>();
        // Init runs here, so the returned screen has already requested the vote list.
        script.Init();

        return script;
    }

    void Init() {
        mRankItem = Gow.c(gameObject).Find("voteItem");
        // The template row stays hidden; the wrap list receives it through SetItem.
        mRankItem.SetActive(false);
        mRankList = Gow.c(gameObject).Find("rank_content");
        mCountDownText = Gow.c(gameObject).Find<Text>("Daojishi");

        mSelfRankItem = Gow.c(gameObject).Find("arc_self_rank_item");
        Gow.c(gameObject).Find<Button>("Button_back").onClick.AddListener(ButtonBack);
        GameObject rankButton = Gow.c(gameObject).Find("Button_rank");
        // The clickable Button_rank is looked up inside the object of the same name.
        Gow.c(rankButton).Find<Button>("Button_rank").onClick.AddListener(ButtonEnterEightcraftRank);

        if (SemifinalManager.GetInstance().code == (int)SemifinalManager.ARENA_TYPE.FINAL) {
            Gow.c(rankButton).Find<Text>("word").text = ConfigManager.GetInstance().GetText("tip_final_rank");
        } else {
            Gow.c(rankButton).Find<Text>("word").text = ConfigManager.GetInstance().GetText("tip_semifinal_rank");
        }
        
        Gow.c(gameObject).Find<Button>("Button_rule").onClick.AddListener(ButtonVoteRule);
        // The list stays hidden until the first successful reply shows it.
        Gow.c(gameObject).Find("voteList").SetActive(false);

        // Each focus callback sends a fresh request.
        gameObject.GetComponent<UIComponent>().focusDel += RequestRank;

        // Reset so that the next successful reply builds the list.
        mHasInit = false;
        RequestRank();
    }

    void ButtonBack() {
        Destroy(gameObject);
    }

    void ButtonEnterEightcraftRank() {        
        if(SemifinalManager.GetInstance().code == (int)SemifinalManager.ARENA_TYPE.SEMIFINAL) {
            UIEightcraftRank.Create();   
        } else {
            UIFinalRank.Create();
        }
    }

    void ButtonVoteRule() {
        UIEightcraftGuessRule.Create();
    }

    void RequestRank() {
        Debug.Log("sendid");
        string key = "get_vote_list";
        JSONNode json = new JSONClass();        
        if (ConfigManager.GetInstance().finalCode == -1) {
            // With no final code, no request is sent and either popup choice closes the screen.
            UIPopupIf.Create(ConfigManager.GetInstance().GetText("tip_no_vote"), ButtonBack, ButtonBack);
            return;
        }

        json["code"] = new JSONData(ConfigManager.GetInstance().finalCode);
        NetManager.GetInstance().Send(key, json, GetRankList);
    }

    void GetRankList(JSONNode data) {
        // A ret of 0 means success. A positive ret shows the localized text "net_<ret>", and a
        // negative ret is ignored.
        if (data["ret"].AsInt == 0) {
            if (!mHasInit) {
                mHasInit = true;
                VoteManger.GetInstance().InitVoteList(data);

                Gow mySelfRank = Gow.c(mSelfRankItem);
                var jsonInfo = data["players"].AsArray;
                UIWrapScrollList script = Gow.c(gameObject).Find("voteList").GetComponent<UIWrapScrollList>();
                mRankInfoList.Clear();
                mRankInfoList.AddRange(VoteManger.GetInstance().GetVoteInfoList());
                // The list is sorted only here. Refresh replies do not re-sort, so row order stays
                // as it was on the first reply.
                mRankInfoList.Sort(Compare);
                script.SetChildCount(mRankInfoList.Count, true);
                script.SetItem(mRankItem);
                script.onItemRender = OnActItemRender;
                script.gameObject.SetActive(true);               

                // Started only on this first branch, so one countdown runs per screen.
                StartCoroutine(CountDown());
            } else {
                VoteManger.GetInstance().RefreshVoteList(data);

                // Only active rows under this object are refreshed. Each one re-reads the VoteInfo
                // it already holds.
                UIEightcraftSupportItem[] items = GetComponentsInChildren<UIEightcraftSupportItem>();
                for (int i = 0; i < items.Length; ++i) {
                    items[i].Init();
                }
            }

            // The vote period line is built from startTime and endTime under the reply's voteDate.
            Gow.c(gameObject).Find<Text>("time").text = ConfigManager.GetInstance().GetText("tip_values_time") + ":" + Tools.GetTimeStamp(data["voteDate"]["startTime"].AsLong) + " - " + Tools.GetTimeStamp(data["voteDate"]["endTime"].AsLong);
            Gow.c(gameObject).Find<Text>("surplusVoteCount").text = VoteManger.GetInstance().GetSurplusVoteCount().ToString();

        } else if (data["ret"].AsInt > 0) {

            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + (string)(data["ret"])));
        }
    }
    
    //投票情况＞投票数＞排名
    int Compare(VoteInfo info1, VoteInfo info2) {
        // Voted entries sort first, then entries with more votes, then lower rank. For example, an
        // unvoted entry with 10 votes sorts after a voted one with 3.
        if(info1.isVote != info2.isVote) {
            return info1.isVote ? -1 : 1;
        }
        if (info1.voteNum != info2.voteNum) {
            return info1.voteNum > info2.voteNum ? -1 : 1;
        }
        // Never returns 0: equal ranks yield 1.
        return info1.rank >= info2.rank ? 1 : -1;
    }
    void OnActItemRender(int index, Transform child) {
        child.gameObject.SetActive(true);
        // index is the row in the sorted snapshot.
        VoteInfo info = mRankInfoList[index];
        UIEightcraftSupportItem item = child.GetComponent<UIEightcraftSupportItem>();
        item.Init(info, SendVote);
    }

    /// <summary>
    /// The vote reply reuses GetRankList, which after the first load refreshes the rows already
    /// shown.
    /// </summary>
    void SendVote(string userId) {
        string key = "vote_one";
        JSONNode json = new JSONClass();
        json["code"] = new JSONData(ConfigManager.GetInstance().finalCode);
        json["voteId"] = new JSONData(userId);

        NetManager.GetInstance().Send(key, json, GetRankList);
    }

    IEnumerator CountDown() {
        while(true) {
            // Any plain yield value waits one frame, so the text is rewritten every frame.
            yield return 10;
            // The tick divided by 1000 is the value compared with VoteManger's startTime and
            // endTime.
            long time = Tools.GetRealTick() / 1000;
            if (VoteManger.GetInstance().IsInVoteTime()) {
                int countDown = (int)(VoteManger.GetInstance().endTime - time);
                // For example, 7265 seconds left gives hour 2 and minutes 1, shown as "02" and
                // "01"; leftover seconds are dropped.
                int hour = countDown / 3600;
                int minutes = (countDown) % 3600 / 60;
                mCountDownText.text = string.Format(ConfigManager.GetInstance().GetText("vote_count_down_tip"), hour.ToString("00"), minutes.ToString("00"));
            } else if (time < VoteManger.GetInstance().startTime) {
                mCountDownText.text = ConfigManager.GetInstance().GetText("vote_not_start");
            } else {
                mCountDownText.text = ConfigManager.GetInstance().GetText("vote_finish");
            }
        }
    }
}

/// <summary>
/// One vote row. Awake caches its widgets, Init(VoteInfo, callback) renders it, and Init()
/// re-renders it after a refresh.
/// </summary>
public class UIEightcraftSupportItem : MonoBehaviour {
    SystemDelegate.StringDelegate mDel;

    Text mNameText;
    Text mRankNumText;
    Text mVoteNumText;
    GameObject mVoteObj;
    GameObject mEffect;
    GameObject mSoundObj;

    VoteInfo mVoteInfo;
    /// <summary>
    /// True until the first render, which is the only render that may play the effect for an
    /// already voted entry.
    /// </summary>
    bool mIsFirst = true;
    bool mIsVote;

    void Awake() {
        Gow gow = Gow.c(gameObject);
        mNameText = gow.Find<Text>("name");
        mRankNumText = gow.Find<Text>("rankNum");
        mVoteNumText = gow.Find<Text>("voteNum");
        mVoteObj = gow.Find("heart2");
        mSoundObj = gow.Find("sound");
        mSoundObj.SetActive(false);
        gow.Find<Button>("heart1").onClick.AddListener(OnVoteButton);
        // The voted heart drops any earlier listeners, so tapping it only shows the already-voted
        // notice.
        mVoteObj.GetComponent<Button>().onClick.RemoveAllListeners();
        mVoteObj.GetComponent<Button>().onClick.AddListener(OnUnVoteButton);

    }

    public void Init(VoteInfo voteInfo, SystemDelegate.StringDelegate del) {
        mVoteInfo = voteInfo;
        mDel = del;

        mNameText.text = mVoteInfo.userName;
        mVoteNumText.text = mVoteInfo.voteNum.ToString();

        mVoteObj.SetActive(mVoteInfo.isVote);

        
        if (SemifinalManager.GetInstance().code == (int)SemifinalManager.ARENA_TYPE.FINAL) {
            Gow.c(gameObject).Find<Text>("rank").text = ConfigManager.GetInstance().GetText("tip_cur_final_rank") + mVoteInfo.rank.ToString();
        } else {
            Gow.c(gameObject).Find<Text>("rank").text = ConfigManager.GetInstance().GetText("tip_cur_semi_rank") + mVoteInfo.rank.ToString();
        }

        // Kept so that Init() can spot a change from unvoted to voted.
        mIsVote = mVoteInfo.isVote;

        if (mIsFirst) {
            mIsFirst = false;
            Mask mask = gameObject.GetComponentInParent<Mask>();

            if (mIsVote) {
                // The effect plays only when the row's local y is more than 5 above the bottom of
                // the enclosing Mask's rect.
                if (transform.localPosition.y > mask.GetComponent<RectTransform>().rect.yMin + 5) {
                    CreateEft();
                }
            }
        }        
    }

    public void Init() {
        // Does nothing until the two-argument Init has run.
        if (mVoteInfo != null && mDel != null) {
            bool oldVoteState = mIsVote;
            Init(mVoteInfo, mDel);
            // Sound and effect play only on a change to voted; any other refresh turns the sound
            // object off.
            if (mIsVote != oldVoteState && mIsVote) {  //之前未投票，置为投票时
                mSoundObj.SetActive(true);
                CreateEft();
            } else {
                mSoundObj.SetActive(false);
            }
        }
    }

    void CreateEft() {
        GameObject eft = Tools.createGameObjectTr("UI/Eft/eft_EightcraftSupport", gameObject);
        // The effect removes itself after 3 seconds. mEffect keeps the latest one so that
        // OnDisable can remove it early.
        Destroy(eft, 3);
        mEffect = eft;
    }

    void OnUnVoteButton() {
        UIPopupInfo.Create(ConfigManager.GetInstance().GetText("vote_has_tip"));
    }

    void OnVoteButton() {
        long curTime = Tools.GetRealTick()/1000;        
        // Checks run in order: the vote window, then remaining votes, then an optional
        // confirmation popup before sending.
        if (!VoteManger.GetInstance().IsInVoteTime()) {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("vote_not_intime"));
            return;
        }

        if (VoteManger.GetInstance().GetSurplusVoteCount() <= 0) {
            UIPopupInfo.Create(ConfigManager.GetInstance().GetText("net_1701"));
            return;
        }

        if (VoteManger.GetInstance().isOpendTip) {
            UIPopupOptionalBox.Create(ConfigManager.GetInstance().GetText("vote_tip"), OnSendDel, RefreshVoteTipOpenDel);
        } else {
            OnSendDel();
        }
        
    }

    void RefreshVoteTipOpenDel(bool isSelect) {
        // Selecting the box turns the confirmation off for later votes.
        VoteManger.GetInstance().isOpendTip = !isSelect;
    }

    void OnSendDel() {
        // Passes this row's userId to the screen's vote request.
        if (mDel != null)
            mDel(mVoteInfo.userId);
    }

    void OnDisable() {
        if (mEffect != null) {
            Destroy(mEffect);
        }
    }
}
