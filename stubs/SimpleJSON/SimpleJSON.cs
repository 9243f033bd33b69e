// Stand-in for SimpleJSON (the small JSON library shipped as a Unity script): a real parser and writer, called members only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Parses JSON text. Empty or blank text gives null; malformed text throws a FormatException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            if (aJSON == null)
            {
                return null;
            }

            var reader = new JSONReader(aJSON);
            reader.SkipSpace();
            if (reader.AtEnd)
            {
                return null;
            }

            JSONNode node = reader.ReadValue();
            reader.SkipSpace();
            if (!reader.AtEnd)
            {
                throw reader.Error("unexpected text after the value");
            }
            return node;
        }
    }

    /// <summary>
    /// One JSON value. A new JSONNode is an empty object; a key that is not there reads as a
    /// missing node, which compares equal to null and reads as "" / 0.
    /// </summary>
    public class JSONNode
    {
        internal enum Kind { Object, Array, String, Number, Bool, Null, Missing }

        internal Kind m_Kind;
        internal string m_Text;
        internal OrderedDictionary<string, JSONNode> m_Fields;

        public JSONNode()
        {
            m_Kind = Kind.Object;
            m_Fields = new OrderedDictionary<string, JSONNode>();
        }

        internal JSONNode(Kind kind, string text)
        {
            m_Kind = kind;
            m_Text = text;
        }

        public virtual JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (m_Fields != null && aKey != null && m_Fields.TryGetValue(aKey, out node))
                {
                    return node;
                }
                return new JSONNode(Kind.Missing, null);
            }
            set
            {
                // Setting a key on anything but an object node throws here, and that includes a
                // missing node. In SimpleJSON the base setter ignores the call, and a missing node
                // returned by a lookup turns into a new object attached to its parent.
                if (m_Fields == null)
                {
                    throw new InvalidOperationException("JSON " + m_Kind + " has no keys");
                }
                m_Fields[aKey] = value ?? new JSONNode(Kind.Null, "null");
            }
        }

        /// <summary>The text of a string, number or bool; "" for objects, arrays and missing keys.</summary>
        public virtual string Value
        {
            get
            {
                switch (m_Kind)
                {
                    case Kind.String:
                    case Kind.Number:
                    case Kind.Bool:
                    case Kind.Null:
                        return m_Text;
                    default:
                        return "";
                }
            }
        }

        /// <summary>The value as a number cut to an int; 0 when it is not a number.</summary>
        public virtual int AsInt
        {
            get
            {
                double d;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                {
                    return (int)d;
                }
                return 0;
            }
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        internal bool IsNullLike
        {
            get { return m_Kind == Kind.Null || m_Kind == Kind.Missing; }
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb);
            return sb.ToString();
        }

        internal virtual void Write(StringBuilder sb)
        {
            switch (m_Kind)
            {
                case Kind.Object:
                    sb.Append('{');
                    bool first = true;
                    foreach (var pair in m_Fields)
                    {
                        if (!first)
                        {
                            sb.Append(',');
                        }
                        first = false;
                        WriteString(sb, pair.Key);
                        sb.Append(':');
                        pair.Value.Write(sb);
                    }
                    sb.Append('}');
                    break;
                case Kind.String:
                    WriteString(sb, m_Text);
                    break;
                case Kind.Number:
                case Kind.Bool:
                case Kind.Null:
                    sb.Append(m_Text);
                    break;
                default:
                    // A missing key is written as null.
                    sb.Append("null");
                    break;
            }
        }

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
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? new JSONNode(Kind.Null, "null") : new JSONNode(Kind.String, s);
        }

        public static implicit operator string(JSONNode d)
        {
            return ReferenceEquals(d, null) ? null : d.Value;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aNull = ReferenceEquals(a, null) || a.IsNullLike;
            bool bNull = b == null || (b is JSONNode && ((JSONNode)b).IsNullLike);
            return aNull && bNull;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        public JSONArray() : base(Kind.Array, null)
        {
        }

        /// <summary>
        /// Add is internal here, so only the reader can fill an array. In SimpleJSON, Add is
        /// public.
        /// </summary>
        internal void Add(JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                m_List[i].Write(sb);
            }
            sb.Append(']');
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>Recursive-descent reader over the text (RFC 8259 grammar).</summary>
    internal class JSONReader
    {
        private readonly string m_Text;
        private int m_Pos;

        public JSONReader(string text)
        {
            m_Text = text;
        }

        public bool AtEnd
        {
            get { return m_Pos >= m_Text.Length; }
        }

        public FormatException Error(string what)
        {
            return new FormatException("JSON parse error at " + m_Pos + ": " + what);
        }

        public void SkipSpace()
        {
            // A leading byte-order mark is skipped like space.
            while (!AtEnd && (char.IsWhiteSpace(m_Text[m_Pos]) || m_Text[m_Pos] == '\uFEFF'))
            {
                m_Pos++;
            }
        }

        public JSONNode ReadValue()
        {
            SkipSpace();
            if (AtEnd)
            {
                throw Error("value expected");
            }

            char c = m_Text[m_Pos];
            if (c == '{')
            {
                return ReadObject();
            }
            if (c == '[')
            {
                return ReadArray();
            }
            if (c == '"')
            {
                return new JSONNode(JSONNode.Kind.String, ReadString());
            }
            if (c == '-' || (c >= '0' && c <= '9'))
            {
                return new JSONNode(JSONNode.Kind.Number, ReadNumber());
            }
            if (Match("true") || Match("false"))
            {
                return new JSONNode(JSONNode.Kind.Bool, c == 't' ? "true" : "false");
            }
            if (Match("null"))
            {
                return new JSONNode(JSONNode.Kind.Null, "null");
            }
            throw Error("unexpected character '" + c + "'");
        }

        private bool Match(string word)
        {
            if (string.CompareOrdinal(m_Text, m_Pos, word, 0, word.Length) == 0)
            {
                m_Pos += word.Length;
                return true;
            }
            return false;
        }

        private void Expect(char c)
        {
            SkipSpace();
            if (AtEnd || m_Text[m_Pos] != c)
            {
                throw Error("'" + c + "' expected");
            }
            m_Pos++;
        }

        private bool Next(char c)
        {
            SkipSpace();
            if (!AtEnd && m_Text[m_Pos] == c)
            {
                m_Pos++;
                return true;
            }
            return false;
        }

        private JSONNode ReadObject()
        {
            var node = new JSONNode();
            Expect('{');
            if (Next('}'))
            {
                return node;
            }
            do
            {
                SkipSpace();
                if (AtEnd || m_Text[m_Pos] != '"')
                {
                    throw Error("key expected");
                }
                string key = ReadString();
                Expect(':');
                node.m_Fields[key] = ReadValue();
            }
            while (Next(','));
            Expect('}');
            return node;
        }

        private JSONNode ReadArray()
        {
            var node = new JSONArray();
            Expect('[');
            if (Next(']'))
            {
                return node;
            }
            do
            {
                node.Add(ReadValue());
            }
            while (Next(','));
            Expect(']');
            return node;
        }

        private string ReadString()
        {
            var sb = new StringBuilder();
            m_Pos++; // opening quote
            while (true)
            {
                if (AtEnd)
                {
                    throw Error("unterminated string");
                }
                char c = m_Text[m_Pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (AtEnd)
                {
                    throw Error("unterminated escape");
                }
                char e = m_Text[m_Pos++];
                switch (e)
                {
                    case '"': sb.Append('"'); break;
                    case '\\': sb.Append('\\'); break;
                    case '/': sb.Append('/'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (m_Pos + 4 > m_Text.Length
                            || !int.TryParse(m_Text.Substring(m_Pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                        {
                            throw Error("bad \\u escape");
                        }
                        sb.Append((char)code);
                        m_Pos += 4;
                        break;
                    default:
                        throw Error("bad escape '\\" + e + "'");
                }
            }
        }

        private string ReadNumber()
        {
            int start = m_Pos;
            if (m_Text[m_Pos] == '-')
            {
                m_Pos++;
            }
            while (!AtEnd && "0123456789.eE+-".IndexOf(m_Text[m_Pos]) >= 0)
            {
                m_Pos++;
            }
            string text = m_Text.Substring(start, m_Pos - start);
            double d;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                throw Error("bad number '" + text + "'");
            }
            return text;
        }
    }
}
