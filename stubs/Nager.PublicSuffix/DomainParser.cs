// Stand-in for Nager.PublicSuffix (not served by NuGet): finds a host's registrable domain (its public
// suffix, such as "com" or "co.uk", plus one label) from the rules of a public suffix list file. A rule
// is a line of labels; "*" stands for any one label, a leading "!" marks an exception, and "//" starts a
// comment. The rule that matches the most labels wins, an exception rule over all others, and a host no
// rule matches takes its last label as its suffix.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Nager.PublicSuffix
{
    /// <summary>Gives the rules of a public suffix list.</summary>
    public interface IRuleProvider
    {
        IReadOnlyCollection<string> GetRules();
    }

    /// <summary>Reads the rules from a public suffix list file, once.</summary>
    public class FileTldRuleProvider : IRuleProvider
    {
        private readonly string _path;
        private IReadOnlyCollection<string> _rules;

        public FileTldRuleProvider(string path)
        {
            _path = path;
        }

        public IReadOnlyCollection<string> GetRules()
        {
            return _rules ??= File.ReadLines(_path)
                .Select(line => line.Trim())
                .Where(line => line.Length > 0 && !line.StartsWith("//"))
                .Select(line => line.Split(' ', '\t')[0].ToLowerInvariant())
                .ToArray();
        }
    }

    /// <summary>What a host name is made of.</summary>
    public class DomainInfo
    {
        public string Hostname { get; set; }

        public string TLD { get; set; }

        public string Domain { get; set; }

        public string SubDomain { get; set; }

        public string RegistrableDomain { get; set; }
    }

    public class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {
        }
    }

    public class DomainParser
    {
        private readonly IRuleProvider _provider;
        private HashSet<string> _rules;

        public DomainParser(IRuleProvider provider)
        {
            _provider = provider;
        }

        /// <summary>Splits a host name, or an address without its scheme ("host:port/path"), into its parts.</summary>
        public DomainInfo Parse(string domain)
        {
            var host = (domain ?? string.Empty).Trim();
            var end = host.IndexOfAny(new[] { '/', '?', '#' });
            if (end >= 0)
                host = host.Substring(0, end);
            host = host.Substring(host.LastIndexOf('@') + 1);
            var colon = host.LastIndexOf(':');
            if (colon >= 0)
                host = host.Substring(0, colon);
            host = host.TrimEnd('.').ToLowerInvariant();

            var labels = host.Split('.');
            if (host.Length == 0 || labels.Any(label => label.Length == 0))
                throw new ParseException("Not a valid domain name: " + domain);

            _rules ??= new HashSet<string>(_provider.GetRules());
            var suffixLength = SuffixLength(labels);
            var info = new DomainInfo { Hostname = host, TLD = string.Join(".", labels.Skip(labels.Length - suffixLength)) };
            if (labels.Length > suffixLength)
            {
                info.Domain = labels[labels.Length - suffixLength - 1];
                info.RegistrableDomain = string.Join(".", labels.Skip(labels.Length - suffixLength - 1));
                if (labels.Length > suffixLength + 1)
                    info.SubDomain = string.Join(".", labels.Take(labels.Length - suffixLength - 1));
            }
            return info;
        }

        /// <summary>The number of labels, counted from the right, that make up the public suffix.</summary>
        private int SuffixLength(string[] labels)
        {
            var longest = 1;
            for (var count = labels.Length; count >= 1; count--)
            {
                var tail = labels.Skip(labels.Length - count).ToArray();
                if (_rules.Contains("!" + string.Join(".", tail)))
                    return count - 1;
                if (count > longest && (_rules.Contains(string.Join(".", tail)) || _rules.Contains("*." + string.Join(".", tail.Skip(1)))))
                    longest = count;
            }
            return longest;
        }
    }
}
