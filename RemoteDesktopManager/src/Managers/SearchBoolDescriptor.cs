/*
 * Base for yes/no search criteria: a connection is included when the flag from GetBool equals the
 * search item's BoolValue.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchBoolDescriptor
    public class SearchBoolDescriptor : SearchTextDescriptor
    {
        public override bool IsIncluded(SearchItemData data, Connection connection)
        {
            if (data == null || connection == null)
                return false;

            bool result = this.GetBool(connection);
            bool value = data.BoolValue;
            return result == value;
        }

        protected virtual bool GetBool(Connection connection)
        {
            // Default is true, so without an override only searches for true match.
            return true;
        }
    }
    #endregion
}
