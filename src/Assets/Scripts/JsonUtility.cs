// The game's own JsonUtility, written from its callers: SimpleJSON helpers for vectors, arrays and config values.
using UnityEngine;
using SimpleJSON;
using System.Globalization;
using System.Text;

public class JsonUtility
{
    // An array held as text ("[1,2]"), or the node itself when it is an array already.
    public static JSONArray GetArray(JSONNode node)
    {
        // A null node gives an empty array, never null, so callers can loop over the result
        // without checks.
        if (node == null)
            return new JSONArray();
        // A node that already is an array is returned as it is; any other node is parsed from its
        // string Value, e.g. "[1,2]" gives two elements.
        if (node.AsArray != null)
            return node.AsArray;
        return GetArray(node.Value);
    }

    public static JSONArray GetArray(string text)
    {
        if (string.IsNullOrEmpty(text))
            return new JSONArray();
        // Unescaping first lets an array stored with escaped quotes, such as [\"a\"], parse as the
        // array ["a"].
        JSONNode node = JSONNode.Parse(UnEscapeJavascriptString(text));
        // Text that parses to something other than an array also yields an empty array.
        return node == null || node.AsArray == null ? new JSONArray() : node.AsArray;
    }

    // Undoes JavaScript string escapes (\" \\ \/ \n \t \uXXXX ...) in text kept inside a JSON string.
    public static string UnEscapeJavascriptString(string text)
    {
        // Text without a backslash, including null or empty, comes back unchanged.
        if (string.IsNullOrEmpty(text) || text.IndexOf('\\') < 0)
            return text;
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            // A backslash at the very end has nothing to escape and is kept as an ordinary
            // character.
            if (c != '\\' || i + 1 >= text.Length)
            {
                sb.Append(c);
                continue;
            }
            c = text[++i];
            switch (c)
            {
                case 'n': sb.Append('\n'); break;
                case 'r': sb.Append('\r'); break;
                case 't': sb.Append('\t'); break;
                case 'b': sb.Append('\b'); break;
                case 'f': sb.Append('\f'); break;
                case 'u':
                    if (i + 4 < text.Length)
                    {
                        sb.Append((char)int.Parse(text.Substring(i + 1, 4), NumberStyles.HexNumber));
                        i += 4;
                    }
                    break;
                // Escapes such as \" \\ \/ drop the backslash and keep the character, as does any
                // unknown escape.
                default: sb.Append(c); break;
            }
        }
        return sb.ToString();
    }

    // Sets json[key] = value unless value is empty or equal to emptyValue, to keep messages short.
    public static void SetNodeIfNoEmpty(JSONNode json, string key, string value, string emptyValue)
    {
        // E.g. with emptyValue "0", a value "0" or "" leaves json without the key, while "5" sets
        // it.
        if (!string.IsNullOrEmpty(value) && value != emptyValue)
            json[key] = new JSONData(value);
    }

    /// <summary>
    /// Writes x, y, z in the order GetVec reads them back.
    /// </summary>
    public static JSONArray GetVecJson(Vector3 vec)
    {
        JSONArray array = new JSONArray();
        array.Add(new JSONData(vec.x));
        array.Add(new JSONData(vec.y));
        array.Add(new JSONData(vec.z));
        return array;
    }

    public static Vector3 GetVec(JSONArray array)
    {
        if (array == null)
            return Vector3.zero;
        // At least two elements are read; a two-element array gives z = 0.
        return new Vector3(array[0].AsFloat, array[1].AsFloat, array.Count > 2 ? array[2].AsFloat : 0f);
    }

    // A vector written as "x,y,z", "[x,y,z]" or "(x,y,z)".
    public static Vector3 GetVecFromStr(string text)
    {
        float[] xyz = new float[3];
        if (string.IsNullOrEmpty(text))
            return Vector3.zero;
        // Brackets, spaces and quotes are stripped only at the ends, and parts split on ',' or
        // '|', e.g. "(1, 2|3)" gives 1, 2, 3.
        string[] parts = text.Trim('[', ']', '(', ')', ' ', '"').Split(',', '|');
        for (int i = 0; i < parts.Length && i < 3; i++)
        {
            // TryParse leaves 0 for a part that fails, missing parts stay 0 and parts past the
            // third are ignored; the invariant culture reads "1.5" the same on any device locale.
            float.TryParse(parts[i].Trim(' ', '"'), NumberStyles.Float, CultureInfo.InvariantCulture, out xyz[i]);
        }
        return new Vector3(xyz[0], xyz[1], xyz[2]);
    }

    public static long GetLongValue(JSONNode node, long defaultValue)
    {
        long value;
        // Uses the current culture and accepts only whole numbers, so text like "1.5" or an empty
        // value gives defaultValue.
        return node != null && long.TryParse(node.Value, out value) ? value : defaultValue;
    }

    public static float GetFloatValue(JSONNode node, float defaultValue)
    {
        float value;
        // Unlike GetLongValue this parses with the invariant culture, so the decimal point is
        // always '.'.
        return node != null && float.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
    }
}
