/*
 * Hosts the tabs for an S3 connection data source: general, VPN and advanced. It adds no private
 * vault tab and no OK handling of its own, so saving rests with the base host and the tab
 * controllers.
 */
using System;
using AppKit;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    using S3ConnectionDataSource = Daldevel.RemoteDesktopManager.Business.DataSources.S3ConnectionDataSource;

    public class S3DataSourceViewController : BgalvoTecSourceTabHostController
    {
        public S3DataSourceViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public S3DataSourceViewController(NSCoder coder) : base(coder)
        {
        }


        public S3DataSourceViewController(S3ConnectionDataSource model) : base(model)
        {
        }

        public static float MaxWidth => 574;

        /// <summary>
        /// Typed view of the base data source; the as cast yields null if the base holds another
        /// type.
        /// </summary>
        public S3ConnectionDataSource DataSource => base.DataSource as S3ConnectionDataSource;

        /// <summary>
        /// Each tab receives the same DataSource instance, so all of them edit one object.
        /// </summary>
        protected override void LoadTabs()
        {
            AddTab(UIResources.gbGeneral, new S3ConnectionTabViewController(DataSource));
            AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(DataSource));
            AddTab(UIResources.gbAdvanced, new S3AdvancedTabViewController(DataSource));
        }
    }
}
