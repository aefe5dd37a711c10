/// <summary>Activity rule types (actRuleType / activity gameType column).</summary>
public enum ActivityType
{
    none = -1,
    goldAct = 0,
    disAct = 1,
    timeAct = 2,
    arcadeAct = 3,
    pointAct = 4,
    circleAct = 5
}
