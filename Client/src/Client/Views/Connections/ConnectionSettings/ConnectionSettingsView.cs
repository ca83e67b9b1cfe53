/*
 * Declares two Avalonia-backed connection editors, each tied by EditorForTypeDescriptor to the
 * connection type it edits. Both inherit widget creation, loading, saving and option-change
 * handling from BaseAvaloniaConnectionSettingsView, and mainly supply their view-model type.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.CynoNor.ViewModels;
using Client.Views.Connections.ConnectionSettings;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.ConnectionSettings
{
    [EditorForTypeDescriptor(typeof(AIAssistantConnectionTypeDescriptor))]
    public class AIAssistantConnectionSettingsView : BaseAvaloniaConnectionSettingsView<AIAssistantConnectionSettingsViewModel>
    {
        public AIAssistantConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
            ViewModel.LoadConnectionInControls(engine, connection);
        }

        /// <summary>
        /// Behaves the same as the inherited SaveInConnection: the view model's result decides
        /// whether the save succeeds.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            return ViewModel.SaveConnectionFromControls(connectionToSave, connectionToSave.ConnectionType, connectionToSave.ConnectionSubType);
        }
    }

    /// <summary>
    /// The PlayList type descriptor maps to the playlist-entry view model. The constructor adds
    /// nothing beyond the base constructor.
    /// </summary>
    [EditorForTypeDescriptor(typeof(PlayListConnectionTypeDescriptor))]
    public class PlayListEntryConnectionSettingsView : BaseAvaloniaConnectionSettingsView<PlayListEntryConnectionSettingsViewModel>
    {
        public PlayListEntryConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
        {
        }
    }
}
