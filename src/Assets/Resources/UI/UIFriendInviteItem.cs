/*
 * Shows one friend in the group-invite list with status icons, glory, new and blacklist markers,
 * and an invite button that is throttled per friend. Create instantiates the template and
 * InitFriendItem fills it. ReFlash sets the visuals, and GroupInviteManager decides whether the
 * button starts enabled or counts down the remaining wait. A successful group_mate_invite records
 * the friend in GroupInviteManager and locks the button for the configured groupInvitationTime
 * before unlocking it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using SimpleJSON;

public class UIFriendInviteItem : MonoBehaviour
{
    FriendInfo friendData;
    Button mButtonSelect;
    Button mButtonInvite;
    Text mtime;
    bool mIsInvite;

    void Start()
    {}
    void Update()
    {}

    void InitFriendItem(FriendInfo info, bool isInvite)
    {
        // mIsInvite must be set before ReFlash, which reads it to decide whether the invite button
        // is hidden.
        mIsInvite = isInvite;
        ReFlash(info);
        friendData = info;
        mButtonSelect = Gow.c(gameObject).Find<Button>("Button");
        mButtonInvite = Gow.c(gameObject).Find<Button>("Invite");
        mButtonSelect.onClick.AddListener(BottonSelectFriend);
        mButtonInvite.onClick.AddListener(ButtonInvite);
        mtime = Gow.c(mButtonInvite.gameObject).Find<Text>("time");
        string userid = info.userId;
        if (GroupInviteManager.sInstance.IsCanInvite(userid))
        {
            SetInviteState(true);
        }
        else
        {

            SetInviteState(false);
            // Resumes the lock for a friend invited earlier, using the wait time
            // GroupInviteManager still holds.
            StartCoroutine(InviteCountDown(GroupInviteManager.sInstance.GetInviteWaitTime(userid)));
        }
        Gow.c(gameObject).Find<Text>("newword").text = ConfigManager.GetInstance().GetText("new_add");
        Gow.c(gameObject).Find<Text>("inviteword").text = ConfigManager.GetInstance().GetText("button_invite");
        Gow.c(gameObject).Find<Text>("waitword").text = ConfigManager.GetInstance().GetText("invite_now");

        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("offLine"));
        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("matChing"));
        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("teamUp"));
        UIManager.GetInstance().ImageChange(Gow.c(gameObject).Find<Image>("free"));
    }

    void ReFlash(FriendInfo info)
    {
        Gow c = Gow.c(gameObject);
        gameObject.name = info.name;
        gameObject.SetActive(true);
        // State 0 shows offline, 1 free, 2, 10 and 11 team-up, and 3 or above matching, so 10 and
        // 11 turn on both team-up and matching.
        c.Find("teamUp").SetActive(info.state == 2 || info.state == 10 || info.state == 11);
        c.Find("matChing").SetActive(info.state >= 3 );
        c.Find("free").SetActive(info.state == 1);
        c.Find("offLine").SetActive(info.state == 0);

        c.Find("offlinebg").SetActive(info.state == 0);
        c.Find("freebg").SetActive(!(info.state == 0));

        Image imageCar = c.Find<Image>("car");
        ImageResource.LoadCarSprite(imageCar, info.carId, true, info.carMaterial);
        c.Find<Text>("Name").text = info.name;
        c.Find<Text>("Grory").text = info.glory.ToString();
        c.Find("New").SetActive(info.isNew);
        c.Find("Black").SetActive(info.isBlack);
        // Only a free friend keeps the invite button and the new marker.
        if (info.state != 1)
        {
            c.Find("Invite").SetActive(false);
            c.Find("New").SetActive(false);
        }
        // Blacklisted friends, or items created with isInvite false, never show the invite button.
        if (info.isBlack || (!mIsInvite))
        {
            c.Find("Invite").SetActive(false);
        }

    }
    public static UIFriendInviteItem Create(GameObject preItem, FriendInfo info, GameObject parent,bool isInvite)
    {
        GameObject item = Tools.createGameObjectTr(preItem, parent);
        item.SetActive(true);
        UIFriendInviteItem friendItem = item.GetComponent<UIFriendInviteItem>();

        friendItem.InitFriendItem(info,isInvite);
        return friendItem;
    }

    public void BottonSelectFriend()
    {
        UIFriendDelete.Create(friendData);
    }

    public void ButtonInvite()
    {
        string command = "group_mate_invite";
        JSONNode data = new JSONClass();
        data["friend"] = friendData.ToJson().AsObject;
        NetManager.GetInstance().Send(command, data, inviteBack);
    }
    void inviteBack(JSONNode json)
    {
        int ret = json["ret"].AsInt;
        if (0 == ret)
        {
            SetInviteState(false);
            GroupInviteManager.sInstance.AddInviteFriend(friendData.userId);
            // Starts the lock at the configured groupInvitationTime, counted in one-second ticks.
            StartCoroutine(InviteCountDown(ConfigManager.GetInstance().GetConfigValues("groupInvitationTime").AsInt));
        }
        else
        {
            UIPopupWarn.Create(ConfigManager.GetInstance().GetText("net_" + ret), null, null);
        }
    }

    void SetInviteState(bool buttonIsEnable)
    {
        // Disabling the Button component blocks clicks, while the null overlay marks the button as
        // unavailable.
        if (buttonIsEnable)
        {
            Gow.c(mButtonInvite.gameObject).Find("null").SetActive(false);
            mButtonInvite.enabled = true;
        }
        else
        {
            mButtonInvite.enabled = false;
            Gow.c(mButtonInvite.gameObject).Find("null").SetActive(true);
        }
    }
    IEnumerator InviteCountDown(int time)
    {
        // Decrements before displaying, so a wait of 30 shows 29 first and unlocks after 30 ticks;
        // a wait of zero or less unlocks at once.
        while (time > 0)
        {
            time--;
            mtime.text = time.ToString();
            yield return new WaitForSeconds(1.0f);
        }

        SetInviteState(true);
    }
}
