/*
 * Holds six boolean status flags for a car. The state can be copied from another PVPCarState or
 * converted to and from JSON, where each flag is stored as an integer.
 */
using SimpleJSON;

public class PVPCarState {
    public bool isFinishLine;
    public bool isUnControl;
    public bool isStunState;
    public bool isForbidJump;
    public bool isShock;
    public bool isDead;

    public PVPCarState() {
    }

    /// <summary>
    /// Copies each flag in turn; since they are bools, the copy shares nothing with the source.
    /// </summary>
    public PVPCarState(PVPCarState state) {
        this.isFinishLine = state.isFinishLine;
        this.isUnControl = state.isUnControl;
        this.isStunState = state.isStunState;
        this.isForbidJump = state.isForbidJump;
        this.isShock = state.isShock;
        this.isDead = state.isDead;
    }

    /// <summary>
    /// A flag is true only when its value is above 0, so 0 or a negative value reads as false.
    /// </summary>
    public PVPCarState(JSONNode stateJson) {
        this.isFinishLine = stateJson["isFinishLine"].AsInt > 0;
        this.isUnControl = stateJson["isUnControl"].AsInt > 0;
        this.isStunState = stateJson["isStunState"].AsInt > 0;
        this.isForbidJump = stateJson["isForbidJump"].AsInt > 0;
        this.isShock = stateJson["isShock"].AsInt > 0;
        this.isDead = stateJson["isDead"].AsInt > 0;
    }

    /// <summary>
    /// Writes each flag as the string 1 or 0 under the key the JSON constructor reads, passing "0"
    /// as the last argument to SetNodeIfNoEmpty.
    /// </summary>
    public void ToJson(JSONNode json) {
        JsonUtility.SetNodeIfNoEmpty(json, "isFinishLine", (this.isFinishLine ? 1 : 0).ToString(), "0");
        JsonUtility.SetNodeIfNoEmpty(json, "isUnControl", (this.isUnControl ? 1 : 0).ToString(), "0");
        JsonUtility.SetNodeIfNoEmpty(json, "isStunState", (this.isStunState ? 1 : 0).ToString(), "0");
        JsonUtility.SetNodeIfNoEmpty(json, "isForbidJump", (this.isForbidJump ? 1 : 0).ToString(), "0");
        JsonUtility.SetNodeIfNoEmpty(json, "isShock", (this.isShock ? 1 : 0).ToString(), "0");
        JsonUtility.SetNodeIfNoEmpty(json, "isDead", (this.isDead ? 1 : 0).ToString(), "0");
    }
}
