/*
 * Plain data holder for a girl's numeric type and name, with the name defaulting to an empty
 * string.
 */
using SimpleJSON;

public class Girl {
    public int type;
    public string name = string.Empty;
}
