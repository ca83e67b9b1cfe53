// Stand-in for SshConfigParser (not served by NuGet): reads an OpenSSH client config file. Each line is
// "Keyword value" or "Keyword=value"; '#' starts a comment; a "Host" line opens a block whose patterns
// (separated by spaces, with '*', '?' and a leading '!' for negation) say which hosts its keywords
// apply to. Keywords before the first Host line apply to every host. As in ssh, the first value
// found for a keyword wins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SshConfigParser
{
    /// <summary>A parsed config file: its Host blocks, in file order.</summary>
    public class SshConfig
    {
        private readonly List<ConfigNode> _global = new List<ConfigNode>();
        private readonly List<ConfigNode> _hosts = new List<ConfigNode>();

        public static SshConfig ParseFile(string path)
        {
            return Parse(File.ReadAllText(path));
        }

        public static SshConfig Parse(string text)
        {
            var config = new SshConfig();
            ConfigNode host = null;
            var lineNumber = 0;
            foreach (var rawLine in text.Split('\n'))
            {
                lineNumber++;
                var line = rawLine.Trim();
                if (line.Length == 0 || line[0] == '#')
                    continue;

                var match = Regex.Match(line, @"^(\S+?)(?:\s*=\s*|\s+)(.*)$");
                if (!match.Success)
                    throw new FormatException($"Line {lineNumber}: a keyword needs a value: {line}");

                var node = new ConfigNode(match.Groups[1].Value, Unquote(match.Groups[2].Value.Trim()));
                if (node.Keyword.Equals("Host", StringComparison.OrdinalIgnoreCase))
                {
                    host = node;
                    config._hosts.Add(host);
                }
                else if (host == null)
                {
                    config._global.Add(node);
                }
                else
                {
                    host.Children.Add(node);
                }
            }
            return config;
        }

        /// <summary>The Host blocks; a node's Value holds its patterns.</summary>
        public IEnumerable<ConfigNode> AsEnumerable()
        {
            return _hosts;
        }

        /// <summary>The settings that apply to <paramref name="host"/>, merged from every matching block.</summary>
        public SshHost Compute(string host)
        {
            var result = new SshHost { Host = host };
            foreach (var node in _global)
                result.AddFirst(node.Keyword, node.Value);
            foreach (var block in _hosts.Where(b => Matches(b.Value, host)))
                foreach (var node in block.Children)
                    result.AddFirst(node.Keyword, node.Value);
            return result;
        }

        private static bool Matches(string patterns, string host)
        {
            var matched = false;
            foreach (var pattern in patterns.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var negated = pattern.StartsWith("!");
                var glob = "^" + Regex.Escape(negated ? pattern.Substring(1) : pattern).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
                if (Regex.IsMatch(host, glob, RegexOptions.IgnoreCase))
                {
                    if (negated)
                        return false;
                    matched = true;
                }
            }
            return matched;
        }

        private static string Unquote(string value)
        {
            return value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"' ? value.Substring(1, value.Length - 2) : value;
        }
    }

    /// <summary>One line of the file; a Host line holds the lines of its block as children.</summary>
    public class ConfigNode
    {
        public ConfigNode(string keyword, string value)
        {
            Keyword = keyword;
            Value = value;
        }

        public string Keyword { get; set; }

        public string Value { get; set; }

        public List<ConfigNode> Children { get; } = new List<ConfigNode>();
    }

    /// <summary>The settings computed for one host, keyed by keyword in the order they were found.</summary>
    public class SshHost
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> _keys = new List<string>();

        public string Host { get; set; }

        public IEnumerable<string> Keys => _keys;

        public object this[string key] => _values.TryGetValue(key, out var value) ? value : null;

        internal void AddFirst(string key, string value)
        {
            if (_values.ContainsKey(key))
                return;
            _values[key] = value;
            _keys.Add(key);
        }
    }
}
