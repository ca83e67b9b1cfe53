using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Reads an entry's keywords (tags): a space-separated list in which a keyword holding spaces is
    /// written between double quotes.
    /// </summary>
    public static class KeywordsManager
    {
        private static readonly Regex KeywordPattern = new Regex("\".+?\"|[^ ]+", RegexOptions.Compiled);

        /// <summary>
        /// The keywords of a keywords string, each checked.
        /// </summary>
        public static Keyword[] GetKeywords(string currentKeywords)
        {
            return Split(currentKeywords).Select(k => new Keyword(k, true)).ToArray();
        }

        /// <summary>
        /// Every keyword of the entries and of currentKeywords, once each (ignoring case) and sorted;
        /// those of currentKeywords are checked.
        /// </summary>
        public static SortableBindingList<Keyword> GetKeywords(string currentKeywords, Connection[] connections)
        {
            var current = new HashSet<string>(Split(currentKeywords), StringComparer.OrdinalIgnoreCase);
            var all = (connections ?? Array.Empty<Connection>())
                .Where(c => c != null)
                .SelectMany(c => Split(c.MetaInformation.Keywords))
                .Concat(current)
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(k => k, StringComparer.CurrentCultureIgnoreCase);

            return new SortableBindingList<Keyword>(all.Select(k => new Keyword(k, current.Contains(k))));
        }

        private static IEnumerable<string> Split(string keywords)
        {
            if (string.IsNullOrWhiteSpace(keywords))
            {
                return Array.Empty<string>();
            }

            return KeywordPattern.Matches(keywords).Select(m => m.Value.Replace("\"", string.Empty)).Where(k => k.Length > 0);
        }
    }
}
