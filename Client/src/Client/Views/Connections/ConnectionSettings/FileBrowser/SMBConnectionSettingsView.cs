/*
 * Registers the SMB file-browser settings editor, an Avalonia-backed view whose loading, saving
 * and option-change handling all come from BaseAvaloniaConnectionSettingsView with
 * SMBConnectionSettingsViewModel.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Connections.ConnectionSettings;

namespace Client.Views.Connections.ConnectionSettings.FileBrowser
{
    [EditorForTypeDescriptor(typeof(SMBConnectionTypeDescriptor))]
    public class SMBConnectionSettingsView : BaseAvaloniaConnectionSettingsView<SMBConnectionSettingsViewModel>
    {
        public SMBConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
        }
    }
}
