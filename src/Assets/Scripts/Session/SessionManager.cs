/*
 * Keeps the saved session behind a lazily created singleton. The session is a JSON file holding
 * the formal and guest accounts, the music and sound switches, and a message time. LoadSession
 * must run first: it reads the file or, when none is returned, creates defaults with music and
 * sound on and writes them. Setters change the in-memory fields and then call Save, which rewrites
 * the whole file.
 */
using UnityEngine;
using SimpleJSON;

public class SessionManager {
    protected const string SESSION_PATH = "SessionData";

    private AccountInfo mGuestAccount;
    private AccountInfo mAccount;

    private JSONNode mSessionInfo;
    private long mConfirmMsgTime = 0l;
    private static SessionManager sInstance = null;

    public static SessionManager GetInstance() {
        if (sInstance == null)
            sInstance = new SessionManager();
        return sInstance;
    }

    void Init() {
        LoadSession();
    }

    //从SessionData读取，包括游客账号、正式账号，音量大小信息。
    public void LoadSession() {
        mSessionInfo = BJUtility.ReadJsonFromFile(SESSION_PATH);

        if (mSessionInfo == null) {
            mSessionInfo = new JSONClass();
            mSessionInfo["music"] = new JSONData(true);
            mSessionInfo["sound"] = new JSONData(true);
            // This first-run path writes the defaults but, unlike the load path, does not
            // broadcast session_change.
            BJUtility.WriteJsonToFile(mSessionInfo, SESSION_PATH);
        } else {
            if (mSessionInfo["ymAccount"] != null) {
                mAccount = new AccountInfo(mSessionInfo["ymAccount"]);
            }

            if (mSessionInfo["guest"] != null) {
                mGuestAccount = new AccountInfo(mSessionInfo["guest"]);
                // Guest ids shorter than 6 characters are dropped from memory. The file keeps such
                // an id until the next Save.
                if (mGuestAccount.GetAccountId().Length < 6)
                    mGuestAccount = null;
            }

            mConfirmMsgTime = mSessionInfo["mt"].AsLong;

            EventNotificationCenter.GetInstance().Broadcast("session_change");
        }
    }

    public void ClearGuestAccount() {
        mGuestAccount = null;
        Save();
    }

    public void ClearAccount() {
        mAccount = null;
        Save();
    }

    public void ClearupAccounts() {
        mGuestAccount = null;
        mAccount = null;
        Save();
    }

    public AccountInfo GetAccount() {
        return mAccount;
    }

    public AccountInfo GetGuestAccount() {
        return mGuestAccount;
    }

    public void SetAccount(AccountInfo accountInfo) {
        // IsGuest routes the account to the guest slot or the formal slot, replacing what was
        // there.
        if (accountInfo.IsGuest()) {
            mGuestAccount = accountInfo;
        } else {
            mAccount = accountInfo;
        }
        Save();
    }

    public void SetGuestIsLock(bool islock) {
        // Requires a guest account to exist; Save then writes its new lock state.
        mGuestAccount.SetLock(islock);
        Save();
    }

    public void Save() {

        // A null account has its key removed, so cleared accounts vanish from the file.
        if (mAccount != null) {
            mSessionInfo["ymAccount"] = mAccount.ToJson();
        } else {
            mSessionInfo.Remove("ymAccount");
        }
        if (mGuestAccount != null) {
            mSessionInfo["guest"] = mGuestAccount.ToJson();
        } else {
            mSessionInfo.Remove("guest");
        }

        mSessionInfo["mt"] = new JSONData(mConfirmMsgTime);
        BJUtility.WriteJsonToFile(mSessionInfo, SESSION_PATH);
    }

    public bool IsMusicOn() {
        // Unlike IsSoundOn, this has no null check, so LoadSession must have run first.
        return mSessionInfo["music"].AsBool;
    }

    public bool IsSoundOn() {
        if (mSessionInfo == null)
            return false;
        return mSessionInfo["sound"].AsBool;
    }

    public void SetMusic(bool isMusicOn, bool isSoundOn) {
        mSessionInfo["music"] = new JSONData(isMusicOn);
        mSessionInfo["sound"] = new JSONData(isSoundOn);

        Save();
        EventNotificationCenter.GetInstance().Broadcast("session_change");
    }

    public JSONNode GetSessionInfo() {
        return mSessionInfo;
    }

    public void SetMsgTime(long confirmMsgTime) {
        // An unchanged value skips the file write.
        if (mConfirmMsgTime == confirmMsgTime)
            return;

        mConfirmMsgTime = confirmMsgTime;
        Save();
    }

    public long GetMsgTime() {
        return mConfirmMsgTime;
    }
}
