/*
 * Defines the password-history behaviour a data source starts with, as virtual members that
 * derived types can override: clearing is allowed but does nothing, histories are unlinked,
 * password age is unsupported, and lookups return no entries.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class PasswordHistorySubDataSource : SubDataSource
    {
        public virtual bool AllowClearHistory => true;
        public virtual bool ArePasswordAndEntryHistoriesLinked => false;
        public virtual bool IsPasswordAgeSupported => false;
        public virtual bool IsRemote => false;
        public virtual void ClearPasswordHistory(Connection connection) { }
        /// <summary>
        /// Array.Empty hands back a shared zero-length array rather than null, so callers can loop
        /// over the result without a null check.
        /// </summary>
        public virtual PasswordHistory[] Get(Connection connection) => System.Array.Empty<PasswordHistory>();
        public virtual PasswordHistory[] GetForPasswordList(Connection connection, string passwordListItemId) => System.Array.Empty<PasswordHistory>();
    }
}
