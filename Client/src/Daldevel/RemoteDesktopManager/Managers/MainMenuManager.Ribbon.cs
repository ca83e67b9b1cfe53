using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Extension;
using Daldevel.RemoteDesktopManager.Properties;
using Client.ViewModels.Controls.ConnectionControl;
using Client.Views.Controls;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The ribbon's gateway management and demos entries (RibbonControlDecorator adds them to the
    /// administration and help pages).
    /// </summary>
    public partial class MainMenuManager
    {
        public readonly ControlActionButton MnuGatewayManagement = new(ControlType.Button) { SvgName = SvgNames.Gateway, Name = "mnuGatewayManagement", Text = UIResources.lblGateways };
        public readonly ControlActionButton MnuCynoNorDemos = new(ControlType.Button) { Name = "mnuCynoNorDemos" };
    }
}
