using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Extension;
using Daldevel.RemoteDesktopManager.Properties;
using Client.ViewModels.Controls.ConnectionControl;
using Client.Views.Controls;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The edit menu's seal entry (RibbonControlDecorator adds it beside delete).
    /// </summary>
    public partial class SessionMenuManager
    {
        public readonly ControlActionButton MnuSealEntry = new ControlActionButton(ControlType.Button) { SvgName = SvgNames.SealOverlay, Name = "MnuSealEntry" };
    }
}
