using Client.Helpers;
using Client.Models.MenuItemModel;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Menus
{
    /// <summary>
    /// Holds the dashboard view, gateway and protocol handed in at construction; it adds no
    /// behaviour of its own.
    /// </summary>
    public class DVLSPAMDynamicMenu
    {
        /// <summary>
        /// Arguments are stored as given, with no null checks.
        /// </summary>
        public DVLSPAMDynamicMenu(EmbeddedBRAROVANPamDashboardView dashboard,DaldevelGateway gateway,BRAROVANApplicationProtocol protocol)
        {
            Dashboard = dashboard;
            Gateway = gateway;
            Protocol = protocol;
        }

        public EmbeddedBRAROVANPamDashboardView Dashboard { get; set; }

        public DaldevelGateway Gateway { get; set; }
        public BRAROVANApplicationProtocol Protocol { get; set; }
    }
}
