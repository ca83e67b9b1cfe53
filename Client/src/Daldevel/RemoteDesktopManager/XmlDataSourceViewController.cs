/*
 * Hosts the tabs of the XML data source settings on top of BgalvoTecSourceTabHostController.
 * LoadTabs adds the General, Backup, VPN and Advanced tabs in that order. Each tab gets the data
 * source through a DataSource property that hides the base one and casts it to
 * XmlConnectionDataSource. The handle and coder constructors serve native instantiation, and the
 * third passes the engine and data source to the base.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("XmlDataSourceViewController")]
    public class XmlDataSourceViewController : BgalvoTecSourceTabHostController
    {
        public XmlDataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public XmlDataSourceViewController(NSCoder coder) : base(coder)
        {
        }

        public XmlDataSourceViewController(RemoteDesktopManager.Managers.ConnectionEngine engine, RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource) : base(engine, dataSource)
        {
        }

        public static float MaxWidth => 574f;

        /// <summary>
        /// Hides the base member, so code reading DataSource through a base-typed reference gets
        /// the uncast base value. The cast gives null for other types.
        /// </summary>
        public new RemoteDesktopManager.Business.DataSources.XmlConnectionDataSource DataSource => base.DataSource as RemoteDesktopManager.Business.DataSources.XmlConnectionDataSource;

        protected override void LoadTabs()
        {
            AddTab(Properties.UIResources.gbGeneral, new XmlConnectionTabViewController(DataSource));
            AddTab(Properties.UIResources.gbBackup, new BackupDataSourceViewController(DataSource));
            AddTab(Properties.UIResources.gbVPN, new DataSourceVPNInfoTabViewController(DataSource));
            AddTab(Properties.UIResources.gbAdvanced, new XmlAdvancedTabViewController(DataSource));
        }
    }
}
