/*
 * One entry of the support list, read from its server JSON object; isVote holds only when the
 * value is 1, so any other value or none gives false.
 */
using SimpleJSON;

/// <summary>A finalist on the support (vote) list.</summary>
public class VoteInfo {
    public string userId;
    public string userName;
    public int voteNum;
    public int rank;
    public bool isVote;

    public VoteInfo(JSONNode json) {
        userId = (string)json["userId"];
        userName = (string)json["userName"];
        voteNum = json["voteNum"].AsInt;
        rank = json["rank"].AsInt;
        isVote = json["isVote"].AsInt == 1;
    }
}
