/*
 * Base type for one kind of search condition. A subclass overrides IsIncluded to test a connection
 * against a SearchItemData and uses the two helpers below for case handling and variable
 * expansion.
 */
using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class SearchDescriptor
    {
        public SearchItemType SearchItemType { get; set; }

        /// <summary>
        /// The base version matches nothing, so any type that does not override it excludes every
        /// connection.
        /// </summary>
        public virtual bool IsIncluded(SearchItemData data, Connection connection)
        {
            return false;
        }

        /// <summary>
        /// This is CurrentCulture when the condition is case-sensitive and CurrentCultureIgnoreCase
        /// otherwise.
        /// </summary>
        protected static StringComparison GetStringComparison(SearchItemData data)
        {
            StringComparison tmpStr = StringComparison.CurrentCulture;
            if (!data.CaseSensitive)
            {
                tmpStr = StringComparison.CurrentCultureIgnoreCase;
            }
            return tmpStr;
        }

        /// <summary>
        /// Variables in the text are replaced in the context of the connection only when the global
        /// ResolveVariable flag is on; otherwise the text is returned unchanged.
        /// </summary>
        protected static string ResolveVariables(string text, Connection connection)
        {
            return AdvancedSearchManager.ResolveVariable ? VariableManager.ReplaceVariables(text, false, true, connection) : text;
        }
    }
}
