// Stand-in for the LitJson library, written for this project from the scripts' calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LitJson
{
    // A JSON value: an object (keys in insertion order), an array, or a string, int, long, double or bool.
    // A new JsonData becomes an object when a key is set into it.
    public class JsonData
    {
        OrderedDictionary<string, JsonData> mObject;
        List<JsonData> mArray;
        object mValue;

        public JsonData() { }
        internal JsonData(object value) { mValue = value; }

        public int Count { get { return mObject != null ? mObject.Count : mArray != null ? mArray.Count : 0; } }

        internal OrderedDictionary<string, JsonData> Obj()
        {
            if (mArray != null || mValue != null) throw new InvalidOperationException("JsonData is not an object");
            return mObject ?? (mObject = new OrderedDictionary<string, JsonData>());
        }

        internal List<JsonData> Arr()
        {
            if (mObject != null || mValue != null) throw new InvalidOperationException("JsonData is not an array");
            return mArray ?? (mArray = new List<JsonData>());
        }

        public JsonData this[string key]
        {
            get { return Obj()[key]; }
            set { Obj()[key] = value; }
        }

        public JsonData this[int index]
        {
            get { return mObject != null ? mObject.GetAt(index).Value : Arr()[index]; }
            set { if (mObject != null) mObject.SetAt(index, value); else Arr()[index] = value; }
        }

        public bool ContainsKey(string key) { return mObject != null && key != null && mObject.ContainsKey(key); }

        public static explicit operator string(JsonData d)
        {
            if (d == null) return null;
            if (d.mValue is string s) return s;
            throw new InvalidCastException("JsonData does not hold a string");
        }

        public static explicit operator int(JsonData d)
        {
            if (d.mValue is int || d.mValue is long) return Convert.ToInt32(d.mValue);
            throw new InvalidCastException("JsonData does not hold an int");
        }

        // A string, number or bool gives its plain text; an object or array its JSON text.
        public override string ToString()
        {
            if (mObject != null || mArray != null) return ToJson();
            if (mValue is bool b) return b ? "True" : "False";
            return mValue is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : (string)mValue ?? "";
        }

        public string ToJson()
        {
            var sb = new StringBuilder();
            Write(sb, this);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, JsonData d)
        {
            if (d != null && d.mObject != null)
            {
                sb.Append('{');
                foreach (KeyValuePair<string, JsonData> kv in d.mObject)
                {
                    if (sb[sb.Length - 1] != '{') sb.Append(',');
                    WriteString(sb, kv.Key);
                    sb.Append(':');
                    Write(sb, kv.Value);
                }
                sb.Append('}');
            }
            else if (d != null && d.mArray != null)
            {
                sb.Append('[');
                for (int i = 0; i < d.mArray.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    Write(sb, d.mArray[i]);
                }
                sb.Append(']');
            }
            else if (d == null || d.mValue == null) sb.Append("null");
            else if (d.mValue is string s) WriteString(sb, s);
            else if (d.mValue is bool b) sb.Append(b ? "true" : "false");
            else sb.Append(((IFormattable)d.mValue).ToString("R", CultureInfo.InvariantCulture));
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public static class JsonMapper
    {
        public static JsonData ToObject(string json)
        {
            int p = 0;
            JsonData d = Value(json, ref p);
            Skip(json, ref p);
            if (p < json.Length) throw Error(p, "text after the end");
            return d;
        }

        static Exception Error(int p, string what) { return new FormatException("JSON parse error at " + p + ": " + what); }

        static char Next(string s, ref int p)
        {
            Skip(s, ref p);
            if (p >= s.Length) throw Error(p, "unexpected end");
            return s[p];
        }

        static void Skip(string s, ref int p) { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }

        static void Expect(string s, ref int p, char c)
        {
            if (Next(s, ref p) != c) throw Error(p, "expected '" + c + "'");
            p++;
        }

        static JsonData Value(string s, ref int p)
        {
            char c = Next(s, ref p);
            if (c == '{' || c == '[')
            {
                p++;
                var d = new JsonData();
                char end = c == '{' ? '}' : ']';
                if (c == '{') d.Obj(); else d.Arr();
                if (Next(s, ref p) == end) { p++; return d; }
                while (true)
                {
                    if (c == '{')
                    {
                        if (Next(s, ref p) != '"') throw Error(p, "expected a key");
                        string key = Str(s, ref p);
                        Expect(s, ref p, ':');
                        d[key] = Value(s, ref p);
                    }
                    else d.Arr().Add(Value(s, ref p));
                    if (Next(s, ref p) == ',') { p++; continue; }
                    Expect(s, ref p, end);
                    return d;
                }
            }
            if (c == '"') return new JsonData(Str(s, ref p));
            int start = p;
            while (p < s.Length && ",:]}".IndexOf(s[p]) < 0 && !char.IsWhiteSpace(s[p])) p++;
            string t = s.Substring(start, p - start);
            int i;
            long l;
            double v;
            if (t == "null") return null;
            if (t == "true" || t == "false") return new JsonData(t == "true");
            if (int.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return new JsonData(i);
            if (long.TryParse(t, NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return new JsonData(l);
            if (double.TryParse(t, NumberStyles.Float, CultureInfo.InvariantCulture, out v)) return new JsonData(v);
            throw Error(start, "bad value '" + t + "'");
        }

        static string Str(string s, ref int p)
        {
            var sb = new StringBuilder();
            for (p++; ; )
            {
                if (p >= s.Length) throw Error(p, "unterminated string");
                char c = s[p++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (p >= s.Length) throw Error(p, "unterminated string");
                c = s[p++];
                if (c == 'u' && p + 4 <= s.Length)
                {
                    sb.Append((char)int.Parse(s.Substring(p, 4), NumberStyles.HexNumber));
                    p += 4;
                }
                else sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c == 'b' ? '\b' : c == 'f' ? '\f' : c);
            }
        }
    }
}
