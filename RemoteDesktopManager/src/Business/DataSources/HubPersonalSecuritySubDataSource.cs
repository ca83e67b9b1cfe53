
/*
 * Security sub-data source for the hub personal connection, reporting that allow-shortcut is not
 * supported but licenses are, and exposing its parent as the hub personal connection data source.
 */
namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubPersonalSecuritySubDataSource : SecuritySubDataSource
    {
        #region Protected Members

        protected HubPersonalConnectionDataSource DataSource => Parent as HubPersonalConnectionDataSource;

        #endregion

        #region Public Members

        public override bool IsAllowShortcutSupported
        {
            get { return false; }
        }

        public override bool IsLicensesSupported
        {
            get
            {
                return true;
            }
        }

        #endregion
    }
}
