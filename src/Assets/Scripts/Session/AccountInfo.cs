/*
 * Holds an account's id, name, password and lock flag, read from a JSON node in the constructor
 * and written back out by ToJson. An account with an empty name counts as a guest, and the name
 * and lock flag can be changed after loading.
 */
using SimpleJSON;

/// <summary>A login account as the account server returns it and the session file keeps it.</summary>
public class AccountInfo {
    private string mAccountId;
    private string mAccountName;
    private string mPassword;
    private bool mIsLock;

    public AccountInfo(JSONNode json) {
        mAccountId = (string)json["accountId"];
        mAccountName = (string)json["accountName"];
        mPassword = (string)json["password"];
        // The lock flag is stored as an integer; only 1 reads as locked, any other value as
        // unlocked.
        mIsLock = json["isLock"].AsInt == 1;
    }

    public string GetAccountId() {
        return mAccountId;
    }

    public string GetAccountName() {
        return mAccountName;
    }

    public void SetAccountName(string accountName) {
        mAccountName = accountName;
    }

    public string GetPassword() {
        return mPassword;
    }

    public bool IsGuest() {
        return string.IsNullOrEmpty(mAccountName);
    }

    public bool GetLock() {
        return mIsLock;
    }

    public void SetLock(bool isLock) {
        mIsLock = isLock;
    }

    public JSONNode ToJson() {
        JSONClass json = new JSONClass();
        json["accountId"] = mAccountId;
        // Empty name and password are left out of the JSON, so a guest written here still reads
        // back as a guest.
        if (!string.IsNullOrEmpty(mAccountName)) {
            json["accountName"] = mAccountName;
        }
        if (!string.IsNullOrEmpty(mPassword)) {
            json["password"] = mPassword;
        }
        json["isLock"] = new JSONData(mIsLock ? 1 : 0);
        return json;
    }
}
