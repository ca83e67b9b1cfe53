/*
 * Gives a sub data source access to its parent's context and connection lookup, plus static
 * helpers that turn strings and nullable GUIDs into database parameter values, using DBNull.Value
 * for null or unusable input and optionally truncating strings.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class SubDataSource : BaseSubDataSource
    {
        public ContextSubDataSource Context => Parent.Context;

        /// <summary>The parent data source's entry with this ID, or null.</summary>
        protected Connection GetConnectionFromID(Guid connectionID) => Parent.Engine.FindConnection(connectionID);
        
        protected static object ToDBGuid(string value)
        {
            // Null, empty or unparsable text such as "abc" becomes DBNull.Value; a valid GUID
            // string yields the boxed Guid.
            return string.IsNullOrEmpty(value) ? DBNull.Value : (Guid.TryParse(value, out var result) ? (object)result : DBNull.Value);
        }
        
        protected static object ToDBGuid(Guid? value)
        {
            return value.HasValue ? (object)value.Value : DBNull.Value;
        }
        
        protected static object ToDBString(string value, int maxLength = 0)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            // A maxLength of zero or less disables truncation.
            if (maxLength <= 0)
            {
                return value;
            }
            // With maxLength 5, "abcdefg" becomes "abcde", while a five-character string is
            // returned whole.
            return value.Length < maxLength ? value : value.Substring(0, maxLength);
        }
        
        protected static object ToDBString(Guid? guidValue)
        {
            return guidValue.HasValue ? (object)guidValue.Value : DBNull.Value;
        }
    }
}
