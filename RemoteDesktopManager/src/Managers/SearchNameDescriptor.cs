/*
 * Name search criterion that matches on GetNameExpanded rather than the raw Name, so the base text
 * descriptor sees the expanded form.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchNameDescriptor
    public class SearchNameDescriptor : SearchTextDescriptor
    {
        public SearchNameDescriptor()
        {
            this.SearchItemType = SearchItemType.Name;
        }

        protected override string GetText(Business.Connection connection)
        {
            return connection.GetNameExpanded();
        }
    }
    #endregion
}
