/*
 * A mail record filled from a JSON node; every property has a private setter and is set only in
 * the constructor.
 */
using SimpleJSON;

public class MailInfo
{
    public MailInfo(JSONNode data)
    {
        // Status comes from the "userState" field.
        this.status = data["userState"].AsInt;
        this.sender = (string)data["sender"];
        this.title = (string)data["title"];
        // opTime and overTime are read as long values.
        this.opTime = data["opTime"].AsLong;
        this.overTime = data["overTime"].AsLong;
        // Attachments arrive as a JSON-encoded string and are parsed again; the "as" cast yields
        // null if the result is not a JSON object.
        this.attachments = JSON.Parse((string)data["attachments"]) as JSONClass;
        this.id = data["id"].AsInt;
        this.content = (string)data["content"];
    }

    public int status
    {
        get;
        private set;
    }

    public long overTime
    {
        get;
        private set;
    }

    public string content
    {
        get;
        private set;
    }

    public string sender
    {
        get;
        private set;
    }

    public string title
    {
        get;
        private set;
    }

    public JSONNode attachments
    {
        get;
        private set;
    }

    public long opTime
    {
        get;
        private set;
    }

    public int id
    {
        get;
        private set;
    }
}
