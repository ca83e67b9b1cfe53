// Stand-in for the maker's LDAP client library (not in the first commit): the data types the front end's
// Active Directory views call (filters, modifications, results, entries and their values), written from
// those callers. Several names stand for one value because the views were written against different versions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Daldevel.NetworkManagement.LDAP
{
    public enum LDAPScope
    {
        Base = 0,
        OneLevel = 1,
        ONE = OneLevel,
        SCOPE_ONE = OneLevel,
        Subtree = 2,
        SUBTREE = Subtree,
        WholeSubtree = Subtree,
        SCOPE_SUB = Subtree,
        SCOPE_SUBTREE = Subtree,
        LDAP_SCOPE_SUBTREE = Subtree
    }

    public enum LDAPFilterType
    {
        And,
        AND = And,
        LDAP_FILTER_TYPE_AND = And,
        Or,
        LDAP_FILTER_TYPE_OR = Or,
        Equals,
        Equal = Equals,
        EqualityMatch = Equals,
        EQUALITY_MATCH = Equals,
        LDAP_FILTER_TYPE_EQUALITY = Equals,
        Substrings,
        Substring = Substrings,
        SUBSTRINGS = Substrings,
        LDAP_FILTER_TYPE_SUBSTRING = Substrings,
        BeginsWith,
        GreaterThanOrEqual,
        Present,
        LDAP_FILTER_TYPE_PRESENCE = Present,
        BitmaskAnd
    }

    public enum LDAPBindMethod
    {
        BIND_SIMPLE
    }

    public enum LDAPModificationType
    {
        Add,
        Delete,
        Remove = Delete,
        Replace
    }

    /// <summary>LDAP result codes (RFC 4511) the views compare a result's ResultCode with.</summary>
    public static class LDAPResultCode
    {
        public const uint Success = 0;
        public const uint EntryAlreadyExists = 68;
        public const uint EntryAlreadyExist = EntryAlreadyExists;
    }

    /// <summary>The same codes as an enum, for callers that cast them.</summary>
    public enum ResultCode : uint
    {
        Success = LDAPResultCode.Success,
        EntryAlreadyExists = LDAPResultCode.EntryAlreadyExists
    }

    public static class LDAPStatusCode
    {
        public const uint Success = LDAPResultCode.Success;
    }

    /// <summary>Active Directory attributeSyntax values of the schema's attributeSchema entries.</summary>
    public static class LDAPSyntax
    {
        public const string BOOLEAN = "2.5.5.8";
        public const string INTEGER = "2.5.5.9";
    }

    /// <summary>One node of a search filter; ToString gives its RFC 4515 text.</summary>
    public class LDAPFilter
    {
        public LDAPFilterType FilterType { get; set; }
        public string AttributeName { get; set; }
        public string AttributeValue { get; set; }
        public LDAPFilter[] FilterComponents { get; set; }
        public string MatchingRuleID { get; set; }
        public bool DNAttributes { get; set; }

        /// <summary>The filter's text as parse read it (values stay escaped as written).</summary>
        private string text;

        /// <summary>Reads an RFC 4515 filter ("(&amp;(objectClass=computer)(cn=a*))"); throws FormatException when the
        /// text is no filter (unbalanced parentheses, an item without attribute or operator, text after the end).</summary>
        public static LDAPFilter parse(string filter)
        {
            int position = 0;
            var result = Parse(filter?.Trim() ?? string.Empty, ref position);
            if (position != filter.Trim().Length) throw new FormatException("Text after the end of the filter: " + filter);
            return result;
        }

        private static LDAPFilter Parse(string s, ref int position)
        {
            int start = position;
            if (position >= s.Length || s[position] != '(') throw new FormatException("'(' expected at " + position + ": " + s);
            position++;
            if (position < s.Length && (s[position] == '&' || s[position] == '|' || s[position] == '!'))
            {
                char op = s[position++];
                var components = new List<LDAPFilter>();
                while (position < s.Length && s[position] == '(') components.Add(Parse(s, ref position));
                if (position >= s.Length || s[position] != ')' || (op == '!' ? components.Count != 1 : components.Count == 0))
                    throw new FormatException("Bad filter list at " + position + ": " + s);
                position++;
                return new LDAPFilter
                {
                    FilterType = op == '|' ? LDAPFilterType.Or : LDAPFilterType.And,
                    FilterComponents = components.ToArray(),
                    text = op == '!' ? s.Substring(start, position - start) : null
                };
            }

            int end = s.IndexOf(')', position);
            if (end < 0) throw new FormatException("')' expected: " + s);
            string item = s.Substring(position, end - position);
            int equals = item.IndexOf('=');
            string attribute = equals > 0 ? item.Substring(0, equals).TrimEnd('>', '<', '~', ':') : string.Empty;
            if (attribute.Length == 0 || item.IndexOf('(') >= 0) throw new FormatException("Bad filter item '" + item + "': " + s);
            position = end + 1;
            string value = item.Substring(equals + 1);
            return new LDAPFilter
            {
                FilterType = value == "*" ? LDAPFilterType.Present : value.Contains('*') ? LDAPFilterType.Substrings : LDAPFilterType.Equals,
                AttributeName = attribute,
                AttributeValue = value,
                text = "(" + item + ")"
            };
        }

        public override string ToString()
        {
            if (text != null) return text;
            string value = Escape(AttributeValue);
            switch (FilterType)
            {
                case LDAPFilterType.And:
                    return "(&" + string.Concat((FilterComponents ?? Array.Empty<LDAPFilter>()).Select(f => f.ToString())) + ")";
                case LDAPFilterType.Or:
                    return "(|" + string.Concat((FilterComponents ?? Array.Empty<LDAPFilter>()).Select(f => f.ToString())) + ")";
                case LDAPFilterType.Present:
                    return $"({AttributeName}=*)";
                case LDAPFilterType.Substrings:
                    return $"({AttributeName}=*{value}*)";
                case LDAPFilterType.BeginsWith:
                    return $"({AttributeName}={value}*)";
                case LDAPFilterType.GreaterThanOrEqual:
                    return $"({AttributeName}>={value})";
                case LDAPFilterType.BitmaskAnd:
                    return $"({AttributeName}{(DNAttributes ? ":dn" : string.Empty)}:{MatchingRuleID ?? "1.2.840.113556.1.4.803"}:={value})";
                default:
                    return $"({AttributeName}={value})";
            }
        }

        private static string Escape(string value)
        {
            if (value == null) return string.Empty;
            var sb = new StringBuilder();
            foreach (char c in value)
            {
                if (c == '*' || c == '(' || c == ')' || c == '\\' || c == '\0') sb.Append('\\').Append(((int)c).ToString("x2"));
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }

    public class LDAPModification
    {
        public LDAPModificationType ModificationType { get; set; }
        public string AttributeName { get; set; }
        public string[] Values { get; set; }
        public byte[] ValueBytes { get; set; }
    }

    public class LDAPResult
    {
        public uint ResultCode { get; set; }
        public string ErrorMessage { get; set; }
        public string MatchedDN { get; set; }
    }

    public class LDAPSearchResults : LDAPResult
    {
        public LDAPEntry[] Entries { get; set; } = Array.Empty<LDAPEntry>();
    }

    /// <summary>A request control sent with a search (e.g. server-side sort).</summary>
    public class LDAPControl
    {
        public LDAPControl(System.DirectoryServices.Protocols.DirectoryControl control) => Control = control;

        public System.DirectoryServices.Protocols.DirectoryControl Control { get; }
    }

    /// <summary>One attribute value as the server sends it (octets).</summary>
    public class Asn1OctetString
    {
        public Asn1OctetString(byte[] value) => ArrayValue = value ?? Array.Empty<byte>();

        public Asn1OctetString(string value) : this(Encoding.UTF8.GetBytes(value ?? string.Empty)) { }

        public byte[] ArrayValue { get; }

        public string StringValue => Encoding.UTF8.GetString(ArrayValue);

        /// <summary>An integer value (e.g. a FILETIME count); 0 when empty or not a number.</summary>
        public long LongValue => long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long value) ? value : 0;

        /// <summary>A GeneralizedTime value ("20240131120000.0Z") as local time.</summary>
        public DateTime DateTimeValue
        {
            get
            {
                string s = StringValue.TrimEnd('Z');
                int dot = s.IndexOfAny(new[] { '.', ',' });
                if (dot >= 0) s = s.Substring(0, dot);
                return DateTime.ParseExact(s, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
            }
        }

        /// <summary>The value shown as the given attributeSyntax reads it.</summary>
        public string ToString(string syntax)
        {
            switch (syntax)
            {
                case "2.5.5.17": // SID
                    return ArrayValue.Length >= 8 ? new System.Security.Principal.SecurityIdentifier(ArrayValue, 0).Value : StringValue;
                case "2.5.5.10": // octet string
                    return ArrayValue.Length == 16 ? new Guid(ArrayValue).ToString() : BitConverter.ToString(ArrayValue).Replace("-", " ");
                case "2.5.5.11": // generalized time
                    return DateTimeValue.ToString(CultureInfo.CurrentCulture);
                default:
                    return StringValue;
            }
        }

        public override string ToString() => StringValue;
    }

    /// <summary>The values of one attribute. Setting Value replaces them (a string, strings, a number or bytes).</summary>
    public class LDAPPropertyValueCollection : List<Asn1OctetString>
    {
        /// <summary>A value past the end (an attribute the entry lacks) reads as an empty value.</summary>
        public new Asn1OctetString this[int index]
        {
            get => index >= 0 && index < Count ? base[index] : new Asn1OctetString(Array.Empty<byte>());
            set => base[index] = value;
        }

        public object Value
        {
            get => Count == 0 ? null : Count == 1 ? this[0].StringValue : this.Select(v => v.StringValue).ToArray();
            set
            {
                Clear();
                switch (value)
                {
                    case null: break;
                    case byte[] bytes: Add(new Asn1OctetString(bytes)); break;
                    case string s: Add(new Asn1OctetString(s)); break;
                    case IEnumerable<string> list: AddRange(list.Select(s => new Asn1OctetString(s))); break;
                    default: Add(new Asn1OctetString(Convert.ToString(value, CultureInfo.InvariantCulture))); break;
                }
            }
        }

        public string ToString(string syntax) => string.Join("; ", this.Select(v => v.ToString(syntax)));
    }

    /// <summary>Attributes by name (case-insensitive); reading a missing name gives an empty collection that joins the entry.</summary>
    public class LDAPPropertyCollection : Dictionary<string, LDAPPropertyValueCollection>
    {
        public LDAPPropertyCollection() : base(StringComparer.OrdinalIgnoreCase) { }

        public new LDAPPropertyValueCollection this[string name]
        {
            get
            {
                if (!TryGetValue(name, out var values)) base[name] = values = new LDAPPropertyValueCollection();
                return values;
            }
            set => base[name] = value;
        }
    }

    public class LDAPEntry
    {
        /// <summary>userAccountControl flag ACCOUNTDISABLE.</summary>
        public const uint AccountDisabled = 0x2;
        /// <summary>groupType flags.</summary>
        public const uint GroupTypeGlobal = 0x2;
        public const uint GroupTypeDomainLocal = 0x4;
        public const uint GroupTypeUniversal = 0x8;
        public const uint GroupTypeSecurity = 0x80000000;

        public string DistinguishedName { get; set; }

        public LDAPPropertyCollection Properties { get; set; } = new LDAPPropertyCollection();

        /// <summary>The most specific class (the last objectClass value).</summary>
        public string ObjectClass => Properties.TryGetValue("objectClass", out var v) && v.Count > 0 ? v[v.Count - 1].StringValue : null;

        /// <summary>True when userAccountControl holds ACCOUNTDISABLE.</summary>
        public bool IsDisabled => Properties.TryGetValue("userAccountControl", out var v) && v.Count > 0 && uint.TryParse(v[0].StringValue, out uint uac) && (uac & AccountDisabled) != 0;

        /// <summary>True while the account is locked out (lockoutTime set and not 0).</summary>
        public bool IsLocked => Properties.TryGetValue("lockoutTime", out var v) && v.Count > 0 && long.TryParse(v[0].StringValue, out long t) && t != 0;
    }

    /// <summary>An ldap:// or ldaps:// URL: host, port, base DN.</summary>
    public class LDAPUrl
    {
        public LDAPUrl(string url)
        {
            var uri = new Uri(url.Trim());
            IsSecure = string.Equals(uri.Scheme, "ldaps", StringComparison.OrdinalIgnoreCase);
            Host = uri.Host;
            Port = uri.IsDefaultPort || uri.Port <= 0 ? (IsSecure ? 636 : 389) : uri.Port;
            BaseDistinguisedName = Uri.UnescapeDataString(uri.AbsolutePath.TrimStart('/'));
        }

        public string Host { get; }
        public int Port { get; }
        public bool IsSecure { get; }
        public string BaseDistinguisedName { get; }
    }
}
