/*
 * Hosts the tabs for a SQLite connection data source: general, backup, maintenance, VPN and
 * advanced. There is no private vault tab, no clone and no OK override, so saving is left to the
 * base host and the tabs.
 */
using System;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class SQLiteDataSourceViewController : BgalvoTecSourceTabHostController
    {
        public SQLiteDataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SQLiteDataSourceViewController(NSCoder coder) : base(coder)
        {
        }

        
        public SQLiteDataSourceViewController(ConnectionEngine engine, SQLiteConnectionDataSource model) : base(engine, model)
        {
        }

        public static float MaxWidth => 734;
        
        /// <summary>
        /// Every tab gets the base DataSource, so all of them edit the same object.
        /// </summary>
        protected override void LoadTabs()
        {
            AddTab(UIResources.gbGeneral, new SQLiteConnectionTabViewController(DataSource));
            AddTab(UIResources.gbBackup, new BackupDataSourceViewController(DataSource));
            AddTab(UIResources.gbMaintenance, new SQLiteMaintenanceTabViewController(DataSource));
            AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(DataSource));
            AddTab(UIResources.gbAdvanced, new SQLiteAdvancedTabViewController(DataSource));
        }
    }
}
