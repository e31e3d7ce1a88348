// Stand-in for MiniJSON (MiniJSON.Json): JSON text to and from dictionaries, lists and primitives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MiniJSON
{
    public static class Json
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // Dictionary<string,object>, List<object>, string, long, double, bool or null; null when malformed.
        public static object Deserialize(string json)
        {
            if (json == null) return null;
            try
            {
                var p = new Parser { s = json };
                object v = p.Value();
                p.Ws();
                // Leftover text after the first value makes the result null here. MiniJSON's own
                // parser returns the first value and ignores what follows.
                return p.i == json.Length ? v : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static string Serialize(object obj)
        {
            var b = new StringBuilder();
            Write(b, obj);
            return b.ToString();
        }

        static void Write(StringBuilder b, object o)
        {
            if (o == null) b.Append("null");
            else if (o is string) Quote(b, (string)o);
            else if (o is bool) b.Append((bool)o ? "true" : "false");
            else if (o is IDictionary)
            {
                b.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in (IDictionary)o)
                {
                    if (!first) b.Append(',');
                    first = false;
                    Quote(b, e.Key.ToString());
                    b.Append(':');
                    Write(b, e.Value);
                }
                b.Append('}');
            }
            else if (o is IList)
            {
                b.Append('[');
                bool first = true;
                foreach (object e in (IList)o)
                {
                    if (!first) b.Append(',');
                    first = false;
                    Write(b, e);
                }
                b.Append(']');
            }
            else b.Append(Convert.ToString(o, Inv));
        }

        static void Quote(StringBuilder b, string s)
        {
            b.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') b.Append('\\').Append(c);
                else if (c < ' ') b.Append("\\u").Append(((int)c).ToString("x4"));
                else b.Append(c);
            }
            b.Append('"');
        }

        class Parser
        {
            public string s;
            public int i;

            public void Ws() { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; }

            void Expect(char c)
            {
                Ws();
                if (s[i++] != c) throw new FormatException();
            }

            public object Value()
            {
                Ws();
                char c = s[i];
                if (c == '{') return Obj();
                if (c == '[') return Arr();
                if (c == '"') return Str();
                if (c == '-' || char.IsDigit(c)) return Num();
                if (Word("true")) return true;
                if (Word("false")) return false;
                if (Word("null")) return null;
                throw new FormatException();
            }

            bool Word(string w)
            {
                if (string.CompareOrdinal(s, i, w, 0, w.Length) != 0) return false;
                i += w.Length;
                return true;
            }

            Dictionary<string, object> Obj()
            {
                var d = new Dictionary<string, object>();
                i++;
                Ws();
                if (s[i] == '}') { i++; return d; }
                while (true)
                {
                    Ws();
                    if (s[i] != '"') throw new FormatException();
                    string k = Str();
                    Expect(':');
                    d[k] = Value();
                    Ws();
                    if (s[i] == '}') { i++; return d; }
                    Expect(',');
                }
            }

            List<object> Arr()
            {
                var l = new List<object>();
                i++;
                Ws();
                if (s[i] == ']') { i++; return l; }
                while (true)
                {
                    l.Add(Value());
                    Ws();
                    if (s[i] == ']') { i++; return l; }
                    Expect(',');
                }
            }

            string Str()
            {
                var b = new StringBuilder();
                i++;
                while (true)
                {
                    char c = s[i++];
                    if (c == '"') return b.ToString();
                    if (c != '\\') { b.Append(c); continue; }
                    c = s[i++];
                    switch (c)
                    {
                        case 'n': b.Append('\n'); break;
                        case 'r': b.Append('\r'); break;
                        case 't': b.Append('\t'); break;
                        case 'b': b.Append('\b'); break;
                        case 'f': b.Append('\f'); break;
                        case 'u': b.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber, Inv)); i += 4; break;
                        case '"': case '\\': case '/': b.Append(c); break;
                        default: throw new FormatException();
                    }
                }
            }

            object Num()
            {
                int start = i;
                while (i < s.Length && "+-0123456789.eE".IndexOf(s[i]) >= 0) i++;
                string n = s.Substring(start, i - start);
                long l;
                // Here a number with an exponent but no point becomes a double. MiniJSON checks
                // only for '.', so text like 1e3 goes to its long parse, fails, and yields 0
                // there.
                if (n.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && long.TryParse(n, NumberStyles.AllowLeadingSign, Inv, out l)) return l;
                return double.Parse(n, NumberStyles.Float, Inv);
            }
        }
    }
}
