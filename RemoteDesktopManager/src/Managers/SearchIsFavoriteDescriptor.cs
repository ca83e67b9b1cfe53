/*
 * Yes/no search criterion on whether a connection is in the favorites view, as reported by
 * FavoriteManager.IsFavorite.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchIsFavoriteDescriptor
    public class SearchIsFavoriteDescriptor : SearchBoolDescriptor
    {
        public SearchIsFavoriteDescriptor()
        {
            this.SearchItemType = SearchItemType.IsFavorite;
        }

        /// <summary>
        /// Same logic as the base IsIncluded: false on null input, otherwise included when the
        /// favorite flag equals BoolValue.
        /// </summary>
        public override bool IsIncluded(SearchItemData data, Connection connection)
        {
            if (data == null || connection == null)
                return false;

            bool result = this.GetBool(connection);
            bool value = data.BoolValue;
            return result == value;
        }

        protected override bool GetBool(Connection connection)
        {
            return FavoriteManager.IsFavorite(connection, FavoriteView.Favorites);
        }
    }
    #endregion
}
