/*
 * Keyword search criterion with two modes chosen per search item: free search matches the value as
 * text against the connection's raw keyword string after variable resolution, while tag search
 * parses both sides into keywords and applies the All, One or None operator. KeywordsManager does
 * the parsing on both sides, and GetStringComparison and ResolveVariables shape the text mode.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchKeywordDescriptor
    public class SearchKeywordDescriptor : SearchDescriptor
    {
        public SearchKeywordDescriptor()
        {
            this.SearchItemType = SearchItemType.Keyword;
        }

        /// <summary>
        /// A null item or connection is never included; FreeSearch picks text matching, otherwise
        /// keyword-by-keyword matching.
        /// </summary>
        public override bool IsIncluded(SearchItemData data, Business.Connection connection)
        {
            if (data == null || connection == null)
                return false;

            if (data.FreeSearch)
            {

                return IsIncludedText(data, connection);
            }
            else
            {

                return IsIncludedTag(data, connection);
            }
        }

        private static Keyword[] GetKeywords(Connection connection)
        {
            // Wraps the connection in a one-element array to reuse the collection overload, then
            // copies the result to an array.
            return KeywordsManager.GetKeywords(string.Empty, new []{ connection }).ToArray();
        }

        private static Keyword[] GetKeywords(string keywordsString)
        {
            return KeywordsManager.GetKeywords(keywordsString);
        }

        private static string GetKeywordsString(Connection connection)
        {
            return connection.MetaInformation.Keywords;
        }

        private static bool IsIncludedTag(SearchItemData data, Connection connection)
        {
            // comparisons are the searched keywords, searchables the connection's; both sides are
            // matched by their Value.
            var comparisons = GetKeywords(data.Value);
            var searchables = GetKeywords(connection);
            switch (data.ExpressionLogicalOperator)
            {
                case SearchItemLogicalOperator.All:
                    // All: a connection without keywords never matches; otherwise every searched
                    // keyword needs an equal Value on the connection, e.g. searching a, b against
                    // a, b, c matches but a, d does not.
                    if (searchables == null || searchables.Length < 1)
                        return false;
                    foreach (var comparison in comparisons)
                    {
                        bool found = false;
                        foreach (var searchable in searchables)
                        {
                            if (comparison.Value == searchable.Value)
                                found = true;
                        }
                        if (!found)
                            return false;
                    }
                    return true;
                case SearchItemLogicalOperator.One:
                    // One: returns at the first shared Value, e.g. searching x, b against a, b
                    // matches.
                    if (searchables == null || searchables.Length < 1)
                        return false;
                    foreach (var comparison in comparisons)
                    {
                        foreach (var searchable in searchables)
                        {
                            if (comparison.Value == searchable.Value)
                                return true;
                        }
                    }
                    return false;
                case SearchItemLogicalOperator.None:
                    // None: a connection without keywords always matches; any shared Value
                    // excludes it.
                    if (searchables == null || searchables.Length < 1)
                        return true;
                    foreach (var comparison in comparisons)
                    {
                        bool found = false;
                        foreach (var searchable in searchables)
                        {
                            if (comparison.Value == searchable.Value)
                                found = true;
                        }
                        if (found)
                            return false;
                    }
                    return true;
            }

            // Reached only for an operator value outside the three cases.
            return false;
        }

        private static bool IsIncludedText(SearchItemData data, Connection connection)
        {
            string value = data.Value;
            string searchTarget = GetKeywordsString(connection);

            // An empty keyword string excludes the connection for every option, ContainsNot
            // included.
            if (string.IsNullOrEmpty(searchTarget))
                return false;

            // Variables are resolved before comparing, so the search value is matched against the
            // expanded text.
            searchTarget = ResolveVariables(searchTarget, connection);


            // The StringComparison rules used by every option below come from the search item.
            var comparison = GetStringComparison(data);
            bool result;
            switch (data.ExpressionOption)
            {
                case SearchItemText.Contains:
                    result = searchTarget.Contains(value, comparison);
                    break;
                case SearchItemText.StartWith:
                    result = searchTarget.StartsWith(value, comparison);
                    break;
                case SearchItemText.EndWith:
                    result = searchTarget.EndsWith(value, comparison);
                    break;
                case SearchItemText.ContainsNot:
                    result = !searchTarget.Contains(value, comparison);
                    break;
                // Any other option falls back to whole-string equality.
                default:
                    result = string.Equals(searchTarget, value, comparison);
                    break;
            }
            return result;
        }
    }
    #endregion
}
