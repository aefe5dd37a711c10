/// <summary>
/// Three values, Ch, Ko and En, numbered 0 to 2 in order.
/// </summary>
public enum LanguageType
{
    Ch,
    Ko,
    En
}
