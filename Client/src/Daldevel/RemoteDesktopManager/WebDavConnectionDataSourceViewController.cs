/*
 * Hosts the tabs of the WebDAV data source settings on top of BgalvoTecSourceTabHostController.
 * LoadTabs adds the General, VPN and Advanced tabs in that order, and each tab gets the data
 * source cast to WebDavConnectionDataSource. The handle and coder constructors serve native
 * instantiation. The third constructor hands the engine and data source to the base.
 */
using System;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class WebDavConnectionDataSourceViewController : BgalvoTecSourceTabHostController
    {
        public WebDavConnectionDataSourceViewController (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public WebDavConnectionDataSourceViewController (NSCoder coder) : base (coder)
        {
        }

        public WebDavConnectionDataSourceViewController (RemoteDesktopManager.Managers.ConnectionEngine engine, RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource datasource) : base (engine, datasource)
        {
        }

        /// <summary>
        /// Same value as the XML and SFTP hosts.
        /// </summary>
        public static float MaxWidth => 574f;

        /// <summary>
        /// Null when the data source is of another type, and each tab then receives null.
        /// </summary>
        private RemoteDesktopManager.Business.DataSources.WebDavConnectionDataSource WebDavDataSource => this.DataSource as RemoteDesktopManager.Business.DataSources.WebDavConnectionDataSource;

        protected override void LoadTabs ()
        {
            this.AddTab (Properties.UIResources.gbGeneral, new WebDavConnectionTabViewController (WebDavDataSource));
            this.AddTab (Properties.UIResources.gbVPN, new DataSourceVPNInfoTabViewController (WebDavDataSource));
            this.AddTab (Properties.UIResources.gbAdvanced, new WebDavAdvancedTabViewController (WebDavDataSource));
        }
    }
}
