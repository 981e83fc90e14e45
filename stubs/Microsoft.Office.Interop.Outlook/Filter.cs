// Stands in for Outlook's item filters (Items.Restrict/Find): parses a Jet filter
// ("[LastName] >= 'Mei' AND [LastName] <= 'Meizzz'") or a DASL filter ("@SQL=\"...proptag/0x3a08001f\"
// LIKE '%123%'") with AND, OR and parentheses, and tests an item's properties against it;
// text compares without case, an unset property matches nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Microsoft.Office.Interop.Outlook
{
    internal class Filter
    {
        // MAPI property tags of the DASL names -> item property
        private static readonly Dictionary<string, string> PropTags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "3a02", "CallbackTelephoneNumber" }, { "3a08", "BusinessTelephoneNumber" }, { "3a09", "HomeTelephoneNumber" },
            { "3a1a", "PrimaryTelephoneNumber" }, { "3a1b", "Business2TelephoneNumber" }, { "3a1c", "MobileTelephoneNumber" },
            { "3a1d", "RadioTelephoneNumber" }, { "3a1e", "CarTelephoneNumber" }, { "3a1f", "OtherTelephoneNumber" },
            { "3a21", "PagerNumber" }, { "3a2c", "TelexNumber" }, { "3a2d", "ISDNNumber" }, { "3a2e", "AssistantTelephoneNumber" },
            { "3a2f", "Home2TelephoneNumber" }, { "3a4b", "TTYTDDTelephoneNumber" }, { "3a57", "CompanyMainTelephoneNumber" },
        };

        private readonly List<string> tokens;
        private int pos;

        private Filter(string filter)
        {
            if (filter.StartsWith("@SQL=")) filter = filter.Substring(5);
            tokens = Regex.Matches(filter, @"'(?:[^']|'')*'|""[^""]*""|\[[^\]]*\]|<=|>=|[=()]|\w+").Cast<Match>().Select(m => m.Value).ToList();
        }

        public static Func<object, bool> Parse(string filter)
        {
            var parser = new Filter(filter);
            Func<object, bool> test = parser.Or();
            if (parser.pos != parser.tokens.Count) throw new ArgumentException("Cannot parse filter: " + filter);
            return test;
        }

        private bool Next(string word)
        {
            if (pos < tokens.Count && string.Equals(tokens[pos], word, StringComparison.OrdinalIgnoreCase)) { pos++; return true; }
            return false;
        }

        private Func<object, bool> Or()
        {
            Func<object, bool> left = And();
            while (Next("OR")) { Func<object, bool> a = left, b = And(); left = x => a(x) || b(x); }
            return left;
        }

        private Func<object, bool> And()
        {
            Func<object, bool> left = Term();
            while (Next("AND")) { Func<object, bool> a = left, b = Term(); left = x => a(x) && b(x); }
            return left;
        }

        private Func<object, bool> Term()
        {
            if (Next("(")) { Func<object, bool> f = Or(); if (!Next(")")) throw new ArgumentException("Missing )"); return f; }
            return Comparison();
        }

        private Func<object, bool> Comparison()
        {
            string name = tokens[pos++], op = tokens[pos++].ToUpperInvariant(), literal = tokens[pos++];
            // [Name] is a Jet property, "http://schemas.microsoft.com/mapi/proptag/0x3a08001f" a DASL one
            name = name.StartsWith("[") ? name.Trim('[', ']') : PropTags[name.Trim('"').Split(new[] { "proptag/0x" }, StringSplitOptions.None)[1].Substring(0, 4)];
            string value = literal.Substring(1, literal.Length - 2).Replace("''", "'");
            Regex like = new Regex("^" + Regex.Escape(value).Replace("%", ".*") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return item =>
            {
                object raw = item.GetType().GetProperty(name)?.GetValue(item);
                string actual = raw as string;
                if (actual == null && !(raw is DateTime)) return false;
                // Dates ("[End] >= '13.12.2026 10:00'") compare as dates written in the current culture.
                int c = raw is DateTime ? ((DateTime)raw).CompareTo(DateTime.Parse(value)) : string.Compare(actual, value, StringComparison.OrdinalIgnoreCase);
                // Only LIKE, =, <= and >= are read here; Outlook filters also take <, > and <>.
                switch (op)
                {
                    case "LIKE": return like.IsMatch(actual);
                    case "=": return c == 0;
                    case "<=": return c <= 0;
                    case ">=": return c >= 0;
                    default: throw new ArgumentException("Unknown operator " + op);
                }
            };
        }
    }
}
