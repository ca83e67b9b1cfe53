/*
 * Tab host for the legacy hub personal data source, chosen by the factory for
 * HubPersonalConnectionDataSource. It adds a General tab and a VPN tab, then an Advanced tab only
 * when IsDevelopmentComputer is true. Its static MaxWidth of 820 is read by the factory through
 * reflection when it computes the widest editor.
 */
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using Unix = Daldevel.RemoteDesktopManager.Utils.Unix;

namespace Daldevel.RemoteDesktopManager
{
	public class HubPersonalLegacyDataSourceViewController : BgalvoTecSourceTabHostController
	{
        public HubPersonalLegacyDataSourceViewController(NativeHandle handle)
            : base(handle)
        {
        }

        public HubPersonalLegacyDataSourceViewController(NSCoder coder)
            : base(coder)
        {
        }

        public HubPersonalLegacyDataSourceViewController(ConnectionEngine engine, BaseConnectionDataSource model)
            : base(engine, model)
        {
        }

        /// <summary>
        /// The factory finds this by reflection on the name MaxWidth, so renaming it or making it
        /// non-static drops it from that calculation.
        /// </summary>
        public static float MaxWidth { get { return 820; } }

        private HubPersonalConnectionDataSource DataSource
        {
            get
            {
                // The as cast yields null if the base data source is any other type, and the tabs
                // would then receive null.
                return base.DataSource as HubPersonalConnectionDataSource;
            }
        }

        protected override void LoadTabs()
        {
            this.AddTab(UIResources.lblGeneral, new HubPersonalConnectionTabViewController(DataSource));

            // Unlike the other two tabs, the VPN tab also receives the engine.
            this.AddTab(StaticResources.VPN, new DataSourceVPNInfoTabViewController(this.Engine, this.DataSource));
            
            // The Advanced tab is added only on a development computer, so regular users see just
            // two tabs.
            if (IsDevelopmentComputer)
            {
                this.AddTab(UIResources.lblAdvanced, new HubPersonalAdvancedTabViewController(DataSource));
            }
        }
    }
}
