/*
 * MySQL security sub-data source variant whose offline password validation warning is always an
 * empty string.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class MariaDBSecuritySubDataSource : MySQLSecuritySubDataSource
    {
        public override string OfflinePasswordValidationWarning
        {
            get { return ""; }
        }
    }
}
