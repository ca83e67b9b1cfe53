/*
 * Hosts the tabs for a web connection data source. Whenever LoadTabs runs, it adds a General tab
 * and then a VPN tab, and both tabs are built on the same data source.
 */
using System;
using Foundation;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public class WebConnectionDataSourceViewController : BgalvoTecSourceTabHostController
    {
		public WebConnectionDataSourceViewController(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WebConnectionDataSourceViewController(NSCoder coder) : base(coder)
        {
        }

        public WebConnectionDataSourceViewController(BaseConnectionDataSource datasource) : base(datasource)
		{
		}

		public static float MaxWidth => 574;

		/// <summary>
		/// The as-cast gives null when DataSource is not a WebConnectionDataSource, and in that
		/// case both tabs receive null.
		/// </summary>
		WebConnectionDataSource WebDataSource => (DataSource as WebConnectionDataSource);

        protected override void LoadTabs()
		{
			AddTab(UIResources.gbGeneral, new WebConnectionTabViewController(WebDataSource));
            AddTab(UIResources.gbVPN, new DataSourceVPNInfoTabViewController(WebDataSource));
        }
    }
}
