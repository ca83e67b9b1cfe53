/*
 * Group search criterion: GetText uses the connection's Group, falling back to
 * GetGroupMainWithParent when Group is null or empty, so a connection without its own group still
 * yields text to match.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchGroupDescriptor
    public class SearchGroupDescriptor : SearchTextDescriptor
    {
        public SearchGroupDescriptor()
        {
            this.SearchItemType = SearchItemType.Group;
        }

        protected override string GetText(Business.Connection connection)
        {
            if (string.IsNullOrEmpty(connection.Group))
                return connection.GetGroupMainWithParent();

            return connection.Group;
        }
    }
    #endregion
}
