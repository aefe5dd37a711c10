/// <summary>Columns of an activity config row, looked up by name.</summary>
public enum ActConfigType
{
    /// <summary>
    /// Member names must match the row's column names, or lookups by name fail.
    /// </summary>
    id,
    type,
    name,
    info,
    creator,
    firstName,
    mapId,
    gameType,
    ruleType,
    maxNum,
    playerNum,
    carLevel,
    isGirl,
    isProp,
    isOnline,
    gameScore,
    gameTime,
    startTime,
    createTime,
    overTime,
    uselessTime,
    state,
    order
}
