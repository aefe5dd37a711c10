// Stand-in for the SimpleJSON library (Unity wiki), written for this project from the scripts' calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    // A plain JSONNode is an empty (lazy) node: it == null until something is assigned into it, and then
    // it becomes an object, array or value, placed into the parent it was read from under its key.
    public class JSONNode : IEnumerable
    {
        readonly JSONNode mParent;
        string mKey;
        JSONNode mReal;

        public JSONNode() { }
        internal JSONNode(JSONNode parent, string key) { mParent = parent; mKey = key; }

        JSONNode Become(JSONNode node)
        {
            if ((object)mReal != null)
                return mReal;
            mReal = node;
            if ((object)mParent != null)
            {
                if (mKey == null) mParent.Add(node);
                else mParent[mKey] = node;
            }
            return node;
        }

        public virtual JSONNode this[int index]
        {
            get { return (object)mReal != null ? mReal[index] : new JSONNode(this, null); }
            set { Become(new JSONArray())[index] = value; }
        }

        public virtual JSONNode this[string key]
        {
            get { return (object)mReal != null ? mReal[key] : new JSONNode(this, key); }
            set { Become(new JSONClass())[key] = value; }
        }

        public virtual string Value
        {
            get { return (object)mReal != null ? mReal.Value : ""; }
            set { if ((object)mReal != null) mReal.Value = value; else Become(new JSONData(value)); }
        }

        // The key this node was last stored under in an object (or, for an empty node, is read from).
        public string Key { get { return mKey; } }
        internal void StoredAs(string key) { if ((object)mParent == null) mKey = key; }
        public virtual int Count { get { return (object)mReal != null ? mReal.Count : 0; } }
        public virtual void Add(string key, JSONNode item)
        {
            Become(string.IsNullOrEmpty(key) ? (JSONNode)new JSONArray() : new JSONClass()).Add(key, item);
        }
        public void Add(JSONNode item) { Add(null, item); }
        public virtual JSONNode Remove(string key) { return mReal?.Remove(key); }
        public virtual JSONNode Remove(int index) { return mReal?.Remove(index); }
        public virtual JSONNode Remove(JSONNode node) { return mReal?.Remove(node); }
        public virtual string GetKey(int index) { return mReal?.GetKey(index); }
        public static string GetKey(JSONNode node, int index) { return node.GetKey(index); }
        public virtual IEnumerable<string> Keys { get { return (object)mReal != null ? mReal.Keys : new string[0]; } }
        public virtual IEnumerable<JSONNode> Childs { get { return (object)mReal != null ? mReal.Childs : new JSONNode[0]; } }
        public virtual JSONNode Clone() { return (object)mReal != null ? mReal.Clone() : new JSONNode(); }
        public IEnumerator<JSONNode> GetEnumerator() { return Childs.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal virtual void Write(StringBuilder sb)
        {
            // An empty node writes null here, where the library's lazy creator gives an empty
            // string from ToString.
            if ((object)mReal != null) mReal.Write(sb);
            else sb.Append("null");
        }

        // As SimpleJSON's lazy creator: an empty node read as an array or object becomes an empty one.
        public virtual JSONArray AsArray { get { return IsEmpty ? (JSONArray)Become(new JSONArray()) : mReal as JSONArray; } }
        public virtual JSONClass AsObject { get { return IsEmpty ? (JSONClass)Become(new JSONClass()) : mReal as JSONClass; } }

        /// <summary>
        /// Text such as 1.5 gives 1 here, through AsLong's fallback to AsDouble; the library's
        /// AsInt uses int.TryParse and gives 0 for it.
        /// </summary>
        public int AsInt { get { return (int)AsLong; } }
        /// <summary>
        /// Read with the invariant culture here; the library's AsFloat calls float.TryParse, which
        /// follows the current culture.
        /// </summary>
        public float AsFloat { get { return (float)AsDouble; } }

        public long AsLong
        {
            get
            {
                long l;
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                    return l;
                return (long)AsDouble;
            }
        }

        public double AsDouble
        {
            get
            {
                double d;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
            }
        }

        public bool AsBool
        {
            get
            {
                bool b;
                double d;
                if (bool.TryParse(Value, out b)) return b;
                // Numeric text counts here, so "0" is false; the library goes straight to the
                // non-empty test, so "0" is true there.
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) return d != 0;
                return !string.IsNullOrEmpty(Value);
            }
        }

        bool IsEmpty { get { return GetType() == typeof(JSONNode) && (object)mReal == null; } }

        public static implicit operator JSONNode(string s) { return new JSONData(s); }
        public static implicit operator JSONNode(int n) { return new JSONData(n); }
        public static implicit operator JSONNode(long n) { return new JSONData(n); }
        public static implicit operator JSONNode(float n) { return new JSONData(n); }
        public static implicit operator JSONNode(double n) { return new JSONData(n); }
        public static implicit operator JSONNode(bool b) { return new JSONData(b); }
        public static implicit operator string(JSONNode node) { return node == null ? null : node.Value; }

        public static bool operator ==(JSONNode a, object b)
        {
            bool aNull = ReferenceEquals(a, null) || a.IsEmpty;
            bool bNull = b == null || (b is JSONNode n && n.IsEmpty);
            if (aNull || bNull) return aNull && bNull;
            // The library compares by reference, so there node == "text" is false and two separate
            // values with equal text are unequal.
            if (b is string s) return a is JSONData && a.Value == s; // node == "text" compares the text
            return a is JSONData && b is JSONData ? a.Value == ((JSONData)b).Value : ReferenceEquals(a, b); // so do two values
        }

        public static bool operator !=(JSONNode a, object b) { return !(a == b); }
        public override bool Equals(object obj) { return this == obj; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static JSONNode Parse(string text) { return new Parser(text).ParseAll(); }

        internal static void WriteString(StringBuilder sb, string s)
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
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        class Parser
        {
            readonly string s;
            int p;
            public Parser(string text) { s = text ?? ""; }

            public JSONNode ParseAll()
            {
                Skip();
                if (p >= s.Length) return null;
                JSONNode node = ParseValue();
                Skip();
                if (p < s.Length) throw Error("text after the end");
                return node;
            }

            Exception Error(string what) { return new FormatException("JSON parse error at " + p + ": " + what); }

            void Skip() { while (p < s.Length && char.IsWhiteSpace(s[p])) p++; }

            char Next()
            {
                Skip();
                if (p >= s.Length) throw Error("unexpected end");
                return s[p];
            }

            void Expect(char c)
            {
                if (Next() != c) throw Error("expected '" + c + "'");
                p++;
            }

            JSONNode ParseValue()
            {
                char c = Next();
                if (c == '{')
                {
                    p++;
                    var obj = new JSONClass();
                    if (Next() == '}') { p++; return obj; }
                    while (true)
                    {
                        if (Next() != '"') throw Error("expected a key");
                        string key = ParseString();
                        Expect(':');
                        obj[key] = ParseValue();
                        if (Next() == ',') { p++; continue; }
                        Expect('}');
                        return obj;
                    }
                }
                if (c == '[')
                {
                    p++;
                    var arr = new JSONArray();
                    if (Next() == ']') { p++; return arr; }
                    while (true)
                    {
                        arr.Add(ParseValue());
                        if (Next() == ',') { p++; continue; }
                        Expect(']');
                        return arr;
                    }
                }
                if (c == '"')
                    return new JSONData(ParseString());
                int start = p;
                while (p < s.Length && ",:]}[{\"".IndexOf(s[p]) < 0 && !char.IsWhiteSpace(s[p])) p++;
                string token = s.Substring(start, p - start);
                double d;
                // Only numbers, true, false and null pass here, and any other bare token throws
                // FormatException; the library's parser keeps a bare token as text without
                // checking it.
                if (token == "true" || token == "false" || token == "null"
                    || double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                    return new JSONData(token, true);
                throw Error("bad value '" + token + "'");
            }

            string ParseString()
            {
                p++;
                var sb = new StringBuilder();
                while (true)
                {
                    if (p >= s.Length) throw Error("unterminated string");
                    char c = s[p++];
                    if (c == '"') return sb.ToString();
                    if (c != '\\') { sb.Append(c); continue; }
                    if (p >= s.Length) throw Error("unterminated string");
                    c = s[p++];
                    switch (c)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'u':
                            if (p + 4 > s.Length) throw Error("bad \\u escape");
                            sb.Append((char)int.Parse(s.Substring(p, 4), NumberStyles.HexNumber));
                            p += 4;
                            break;
                        default: sb.Append(c); break;
                    }
                }
            }
        }
    }

    public class JSONData : JSONNode
    {
        string mData;
        bool mRaw; // a number, bool or null: written without quotes

        internal JSONData(string raw, bool unquoted) { mData = raw; mRaw = unquoted; }
        public JSONData(string s) : this(s ?? "", false) { }
        public JSONData(int n) : this(n.ToString(CultureInfo.InvariantCulture), true) { }
        public JSONData(long n) : this(n.ToString(CultureInfo.InvariantCulture), true) { }
        public JSONData(float n) : this(n.ToString("R", CultureInfo.InvariantCulture), true) { }
        public JSONData(double n) : this(n.ToString("R", CultureInfo.InvariantCulture), true) { }
        public JSONData(bool b) : this(b ? "true" : "false", true) { }

        public override string Value
        {
            get { return mData; }
            set { mData = value ?? ""; mRaw = false; }
        }

        /// <summary>
        /// Indexing a value gives an empty node here, whose Value is ""; the library's base
        /// indexers return null for a value, so reading Value from that throws there.
        /// </summary>
        public override JSONNode this[int index] { get { return new JSONNode(); } set { } }
        public override JSONNode this[string key] { get { return new JSONNode(); } set { } }
        public override void Add(string key, JSONNode item) { }
        public override JSONNode Clone() { return new JSONData(mData, mRaw); }
        public override JSONArray AsArray { get { return null; } }
        public override JSONClass AsObject { get { return null; } }

        internal override void Write(StringBuilder sb)
        {
            double d; // NaN and Infinity are not JSON numbers: written as strings
            // Numbers, true, false and null stay unquoted here; the library's JSONData always
            // writes its text in quotes.
            if (mRaw && (mData == "true" || mData == "false" || mData == "null"
                || double.TryParse(mData, NumberStyles.Float, CultureInfo.InvariantCulture, out d) && double.IsFinite(d)))
                sb.Append(mData);
            else WriteString(sb, mData);
        }
    }

    public class JSONArray : JSONNode
    {
        readonly List<JSONNode> mList = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < mList.Count ? mList[index] : new JSONNode(this, null); }
            set
            {
                if (index >= 0 && index < mList.Count) mList[index] = value;
                else mList.Add(value);
            }
        }

        public override JSONNode this[string key] { get { return new JSONNode(this, null); } set { mList.Add(value); } }
        public override string Value { get { return ""; } set { } }
        public override int Count { get { return mList.Count; } }
        public override void Add(string key, JSONNode item) { mList.Add(item); }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= mList.Count) return null;
            JSONNode node = mList[index];
            mList.RemoveAt(index);
            return node;
        }

        public override JSONNode Remove(JSONNode node) { return mList.Remove(node) ? node : null; }
        public override JSONNode Remove(string key) { return null; }
        public override string GetKey(int index) { return null; }
        public override IEnumerable<string> Keys { get { return new string[0]; } }
        public override IEnumerable<JSONNode> Childs { get { return mList.ToArray(); } }

        public override JSONNode Clone()
        {
            var copy = new JSONArray();
            foreach (JSONNode node in mList) copy.mList.Add(node?.Clone());
            return copy;
        }

        public override JSONArray AsArray { get { return this; } }
        public override JSONClass AsObject { get { return null; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < mList.Count; i++)
            {
                if (i > 0) sb.Append(',');
                if (ReferenceEquals(mList[i], null)) sb.Append("null");
                else mList[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONClass : JSONNode
    {
        readonly OrderedDictionary<string, JSONNode> mDict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                return key != null && mDict.TryGetValue(key, out node) ? node : new JSONNode(this, key);
            }
            set { Add(key, value); }
        }

        public override JSONNode this[int index]
        {
            // An index out of range gives an empty node here (Value ""), where the library's
            // object returns null.
            get { return index >= 0 && index < mDict.Count ? mDict.GetAt(index).Value : new JSONNode(); }
            set
            {
                if (index >= 0 && index < mDict.Count) mDict.SetAt(index, value);
                else Add(null, value);
            }
        }

        public override string Value { get { return ""; } set { } }
        public override int Count { get { return mDict.Count; } }

        public override void Add(string key, JSONNode item)
        {
            key = string.IsNullOrEmpty(key) ? Guid.NewGuid().ToString() : key;
            mDict[key] = item;
            if (!ReferenceEquals(item, null)) item.StoredAs(key);
        }

        public override JSONNode Remove(string key)
        {
            JSONNode node;
            return key != null && mDict.Remove(key, out node) ? node : null;
        }

        public override JSONNode Remove(int index)
        {
            if (index < 0 || index >= mDict.Count) return null;
            JSONNode node = mDict.GetAt(index).Value;
            mDict.RemoveAt(index);
            return node;
        }

        public override JSONNode Remove(JSONNode node)
        {
            for (int i = 0; i < mDict.Count; i++)
                if (ReferenceEquals(mDict.GetAt(i).Value, node))
                    return Remove(i);
            return null;
        }

        public override string GetKey(int index) { return index >= 0 && index < mDict.Count ? mDict.GetAt(index).Key : null; }
        public override IEnumerable<string> Keys { get { return new List<string>(mDict.Keys); } }
        public override IEnumerable<JSONNode> Childs { get { return new List<JSONNode>(mDict.Values); } }

        public override JSONNode Clone()
        {
            var copy = new JSONClass();
            foreach (KeyValuePair<string, JSONNode> kv in mDict) copy.Add(kv.Key, kv.Value?.Clone());
            return copy;
        }

        public override JSONArray AsArray { get { return null; } }
        public override JSONClass AsObject { get { return this; } }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            bool first = true;
            foreach (KeyValuePair<string, JSONNode> kv in mDict)
            {
                if (!first) sb.Append(',');
                first = false;
                WriteString(sb, kv.Key);
                sb.Append(':');
                if (ReferenceEquals(kv.Value, null)) sb.Append("null");
                else kv.Value.Write(sb);
            }
            sb.Append('}');
        }
    }

    public static class JSON
    {
        public static JSONNode Parse(string text) { return JSONNode.Parse(text); }
    }
}
