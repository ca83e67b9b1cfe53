// Part of the maker's Avalonia UI layer (Daldevel.CynoNor), which is not in the tree: the bases of its VPN editors,
// with the members that the native hosts (VPNSettingsAvaloniaViewController, the VPN settings views) call. What each
// editor reads and writes is its own: those members are abstract here.
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>How an add-on's editor is shown: inside an entry's settings, editing the add-on's configuration, or whole.</summary>
    public enum SessionAddOnEditMode
    {
        Normal,
        EditConfig,
        Full
    }
}

namespace Daldevel.RemoteDesktopManager.CynoNor.Interfaces
{
    /// <summary>A VPN type's editor hosted on an entry's VPN page.</summary>
    public interface IVPNSettingsViewModel
    {
        bool Enabled { get; set; }

        void LoadConnectionInControls(ConnectionEngine engine, Connection connection, string properties, SessionAddOnEditMode editMode = SessionAddOnEditMode.Normal);

        void SaveConnectionFromControls(Connection connection);
    }
}

namespace Daldevel.RemoteDesktopManager.CynoNor.Desktop.ViewModels.VPN
{
    /// <summary>The editor of an entry's VPN: it loads the VPN add-on's properties and writes them back.</summary>
    public abstract class BaseVPNEditorViewModel : IEngine
    {
        public ConnectionEngine Engine { get; private set; }

        public bool Enabled { get; set; } = true;

        /// <summary>The VPN client the editor configures.</summary>
        public abstract VPNApplication Application { get; }

        public void ClearEngine(bool doOnEngineChanged = true)
        {
            Engine = null;
        }

        public void LoadEngine(ConnectionEngine engine)
        {
            Engine = engine;
        }

        public abstract void Load(string properties, SessionAddOnEditMode editMode, Connection connection);

        public abstract bool CanSave();

        public abstract bool Save(Connection connection);

        /// <summary>Reloads the VPN entries the editor offers from the engine's data source.</summary>
        public abstract void RefreshVPNList();

        /// <summary>Enables or disables the editor's controls after a change.</summary>
        public abstract void UpdateStates();
    }
}

namespace Daldevel.RemoteDesktopManager.CynoNor
{
    /// <summary>The editor of a VPN add-on's own configuration.</summary>
    public abstract class BaseVPNAddOnEditorViewModel : Desktop.ViewModels.VPN.BaseVPNEditorViewModel
    {
    }
}
