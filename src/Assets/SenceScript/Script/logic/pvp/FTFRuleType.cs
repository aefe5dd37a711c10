/// <summary>Face-to-face rule types; none stays last (UIFaceToFaceRandom draws from all but the last).</summary>
public enum FTFRuleType
{
    arcade,
    circle,
    gold,
    loop,
    none
}
