/*
 * Marks password age as supported for this data source's password history.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class RDMSPasswordHistorySubDataSource : PasswordHistorySubDataSource
    {
        public override bool IsPasswordAgeSupported => true;
    }
}
