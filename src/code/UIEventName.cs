/*
 * Event name constants; sGameDataChange matches the name UIDataInfo listens for.
 */
using UnityEngine;

public class UIEventName {
    public const string sGameDataChange = "game_data_change";
    public const string sSessionChange = "session_change";
}
