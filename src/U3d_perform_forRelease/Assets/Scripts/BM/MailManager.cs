/*
 * Keeps one user's mail list and last mail-fetch time in a single JSON file through BJUtility.
 * LoadMails must run before any change. It reads the file and resets it when it is missing or
 * belongs to another user, because Save writes into the loaded mMailInfo. Every change rewrites
 * the whole file. At most 30 mails are kept, with the oldest evicted first.
 */
using SimpleJSON;
using System.Collections.Generic;
using UnityEngine;

public class MailManager
{
    private static MailManager sInstance;

    private long mGetMailTime;

    private string mUserId;

    private JSONArray mMails = new JSONArray();

    protected const string MAIL_PATH = "MailData";

    private JSONNode mMailInfo;

    public static MailManager GetInstance()
    {
        if (sInstance == null)
        {
            sInstance = new MailManager();
        }
        return sInstance;
    }

    public long GetMailTime()
    {
        return mGetMailTime;
    }

    public void SetMailTime(long setMailTime)
    {
        mGetMailTime = setMailTime;
        Save();
    }

    public JSONNode GetMails()
    {
        return mMails;
    }

    public void AddMail(JSONNode mail)
    {
        // Once a 31st mail is added, the mail at index 0 (the oldest) is removed, so the list
        // never exceeds 30.
        mMails.Add(mail);

        //邮箱的最大数量只有30   超过播放会挤掉第一条
        if (mMails.Count > 30)
        {
            mMails.Remove(0);
        }
        Save();

    }

    private void Save()
    {
        if (mMails != null)
        {
            // The same array instance is stored again, so the file always reflects the in-memory
            // list.
            mMailInfo["mails"] = mMails;
        }

        mMailInfo["getMailTime"] = new JSONData(mGetMailTime);

        mMailInfo["userId"] = mUserId;

        BJUtility.WriteJsonToFile(mMailInfo, MAIL_PATH);
    }

    public void Del(int id)
    {
        JSONArray mails = mMails.AsArray;
        for (int i = 0; i < mails.Count; i++)
        {
            // Only the first mail with a matching id is removed and saved; an unknown id changes
            // nothing and skips the write.
            if (mails[i]["id"].AsInt == id)
            {
                mMails.Remove(mails[i]);
                Save();
                break;
            }
        }
    }

    public void LoadMails(string userId)
    {
        mMailInfo = BJUtility.ReadJsonFromFile(MAIL_PATH);
        // A file belonging to a different user is replaced, not merged. The reset writes
        // getMailTime 0, so the previous user's time does not carry over.
        if (mMailInfo == null || (string)mMailInfo["userId"] != userId)
        {
            MailInfoInit(userId);
        }
        if (mMailInfo["mails"] != null)
        {
            mMails = mMailInfo["mails"].AsArray;
        }

        mUserId = userId;
        // If the file lacks "getMailTime", the value already in memory is kept.
        if (mMailInfo["getMailTime"] != null)
        {
            mGetMailTime = mMailInfo["getMailTime"].AsLong;
        }
    }

    private void MailInfoInit(string userId)
    {
        mMailInfo = new JSONClass();
        mMailInfo["getMailTime"] = new JSONData(0);
        mMailInfo["userId"] = userId;
        mMailInfo["mails"] = new JSONArray();
        // Written immediately, so the file belongs to the new user even if no mail changes follow.
        BJUtility.WriteJsonToFile(mMailInfo, MAIL_PATH);
    }

}
