/*
 * Filters an engine's connections by a name expression and then by tags, and returns the
 * connections that remain as an array. The search starts from the plain list or the list with
 * sub-connections. It narrows that list by substring terms joined by && or ||, applied left to
 * right, then keeps connections whose keyword tokens hold any or all of the requested tags. With
 * neither a name nor tags, the whole starting list is returned unfiltered, and a null search or
 * engine yields an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class SmartFolderManager
    {
        /// <summary>
        /// Matches a doubled ampersand or a doubled pipe. The same pattern splits out the terms and
        /// collects the operators, so operators[i - 1] always sits between filters[i - 1] and
        /// filters[i].
        /// </summary>
        static readonly Regex regex = new Regex(@"\&{2}|\|{2}");
        public static Connection[] Search(Connection connection, ConnectionEngine engine)
        {
            // Wraps the connection in a SmartFolderSearch and runs the full search below.
            return Search(new SmartFolderSearch(connection), engine);
        }

        public static Connection[] Search(SmartFolderSearch search, ConnectionEngine engine)
        {
            if (search == null || engine == null) return Array.Empty<Connection>();

            // ShowSubConnections picks the source that includes sub-connections; every later stage
            // filters copies of this list.
            var connections = search.ShowSubConnections ? engine.ConnectionWithSubConnections.ToList() : engine.Connections.ToList();

            var tagsToSearch = search.TagsToSearch;
            var nameToSearch = search.NameToSearch;


            if (string.IsNullOrEmpty(nameToSearch) && string.IsNullOrEmpty(tagsToSearch))
                return connections.ToArray();

            var sortedConnections = new List<Connection>();

            if (!string.IsNullOrEmpty(nameToSearch))
            {
                var filter = nameToSearch.ToLowerInvariant();
                filter = StringUtils.ReduceWhitespace(filter.Trim());
                var distinctConnections = connections.ToList();
                // Without an operator the whole trimmed text is one term, matched as a
                // case-insensitive substring, so "  Web " becomes "web" and matches "Prod-WEB-01".
                if (!filter.Contains("&&") && !filter.Contains("||"))
                {
                    sortedConnections = distinctConnections
                        .Where(c => c.Name.Contains(filter, StringComparison.OrdinalIgnoreCase))
                        .ToList();
                }
                else
                {
                    // Trimming each term ignores spaces around operators: "web && prod || db"
                    // gives filters [web, prod, db] and operators [&&, ||].
                    var filters = regex.Split(filter).Select(t => t.Trim()).ToArray();
                    var operators = regex.Matches(filter).Cast<Match>().Select(t => t.Value.Trim()).ToArray();

                    if (filters.Length == 0)
                    {
                        return null;
                    }

                    // Joins apply strictly left to right with no precedence. For "web && prod ||
                    // db", step 1 keeps names containing both web and prod, and step 2 adds every
                    // name from the full list containing db, giving (web AND prod) OR db.
                    for (var i = 1; i < filters.Length; i++)
                    {
                        // When no operator is recorded for this join, the two terms are combined
                        // as an AND.
                        if (operators.Length < i)
                        {
                            // Only the first join is evaluated from the full list; later joins
                            // narrow the running result, even when it is empty.
                            if (i == 1)
                            {
                                sortedConnections = distinctConnections.Where(
                                    c =>
                                        c.Name.Contains(filters[i], StringComparison.OrdinalIgnoreCase) &&
                                        c.Name.Contains(filters[i - 1], StringComparison.OrdinalIgnoreCase)).ToList();
                            }
                            else
                            {
                                sortedConnections = sortedConnections.Where(
                                    c =>
                                        c.Name.Contains(filters[i],
                                            StringComparison.OrdinalIgnoreCase)).ToList();
                            }
                        }
                        else
                        {
                            switch (operators[i - 1])
                            {
                                case "&&":
                                    if (i == 1)
                                    {
                                        sortedConnections = distinctConnections.Where(
                                            c =>
                                                c.Name.Contains(filters[i], StringComparison.OrdinalIgnoreCase) &&
                                                c.Name.Contains(filters[i - 1], StringComparison.OrdinalIgnoreCase)).ToList();
                                    }
                                    else
                                    {
                                        sortedConnections = sortedConnections.Where(
                                            c => c.Name.Contains(filters[i],
                                                StringComparison.OrdinalIgnoreCase)).ToList();
                                    }
                                    break;
                                case "||":
                                    if (i == 1)
                                    {
                                        sortedConnections = distinctConnections.Where(
                                            c =>
                                                c.Name.Contains(filters[i], StringComparison.OrdinalIgnoreCase) ||
                                                c.Name.Contains(filters[i - 1], StringComparison.OrdinalIgnoreCase)).ToList();
                                    }
                                    else
                                    {
                                        // Keying the running result by ID merges the new matches
                                        // without duplicates; ToDictionary throws if two
                                        // connections already in the result share an ID.
                                        var dictionary = sortedConnections.ToDictionary(p => p.ID);
                                        var newConnections = distinctConnections.Where(
                                            c =>
                                                c.Name.Contains(filters[i],
                                                    StringComparison.OrdinalIgnoreCase));

                                        foreach (var existingC in newConnections)
                                        {
                                            // The indexer overwrites instead of adding, so a
                                            // connection already in the result is not listed
                                            // twice.
                                            dictionary[existingC.ID] = existingC;
                                        }

                                        sortedConnections = dictionary.Values.ToList();
                                    }
                                    break;
                            }
                        }
                    }
                }
            }

            // When only tags are given, the tag stage starts from every connection in the source
            // list.
            if (string.IsNullOrEmpty(nameToSearch))
            {
                sortedConnections = connections.ToList();
            }

            // In any-tag mode, a connection is kept as soon as one requested tag appears among its
            // keyword tokens.
            if (search.RequireAllTags == false)
            {
                if (!string.IsNullOrEmpty(tagsToSearch))
                {

                    // A token is a run of characters with no whitespace or quotes, or a whole
                    // double- or single-quoted phrase. The quotes stay in the token, so a quoted
                    // tag matches only an identically quoted keyword, and comparison is exact and
                    // case-sensitive.
                    var matches = Regex.Matches(tagsToSearch, "[^\\s\"']+|\"([^\"]*)\"|'([^']*)'")
                        .OfType<Match>()
                        .Select(m => m.Value)
                        .ToArray();

                    var connectionToAdd = new List<Connection>();

                    // If the tag text yields no tokens, for example only spaces, nothing is added
                    // and the result is empty.
                    foreach (var c in sortedConnections)
                    {

                        var keys = Regex.Matches(c.MetaInformation.Keywords, "[^\\s\"']+|\"([^\"]*)\"|'([^']*)'")
                            .OfType<Match>()
                            .Select(m => m.Value)
                            .ToArray();
                        foreach (var tag in matches)
                        {
                            if (keys.Contains(tag))
                            {
                                connectionToAdd.Add(c);
                                break;
                            }
                        }                        
                    }
                    sortedConnections = connectionToAdd; 



                }
            }
            else
            {
                // In all-tag mode, a connection is dropped as soon as one requested tag is missing
                // from its keyword tokens; with no tag tokens nothing is removed.
                if (!string.IsNullOrEmpty(tagsToSearch))
                {
                    var matches =  Regex.Matches(tagsToSearch, "[^\\s\"']+|\"([^\"]*)\"|'([^']*)'")
                        .OfType<Match>()
                        .Select(m => m.Value)
                        .ToArray();

                    // Walking from the end keeps the indices still to be visited valid after a
                    // removal.
                    for (int k = sortedConnections.Count - 1; k >= 0; k--)
                    {

                        var keys = Regex.Matches(sortedConnections[k].MetaInformation.Keywords, "[^\\s\"']+|\"([^\"]*)\"|'([^']*)'")
                            .OfType<Match>()
                            .Select(m => m.Value)
                            .ToArray();
                        foreach (var tag in matches)
                        {

                            if (!keys.Contains(tag))
                            {

                                sortedConnections.Remove(sortedConnections[k]);
                                break;
                            }
                        }
                    }
                }

            }

            return sortedConnections.ToArray();
        }
    }
}
