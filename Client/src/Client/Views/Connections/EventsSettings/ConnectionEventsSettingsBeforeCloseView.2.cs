/*
 * Edits what an entry does before its connection closes: the event type and, for OpenMacro, a
 * macro with a wait-for-exit flag. The constructor loads the entry's before-disconnection fields
 * into the controls and then sets widget visibility. The change handlers keep that visibility
 * current. SaveInConnection writes the controls back, and Save applies it to the view's own
 * connection.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.EventsSettings
{
    /// <summary>
    /// Events before close settings are linked to this file
    /// </summary>
    public partial class ConnectionEventsSettingsBeforeCloseView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly ListStore storeEventType;
        [Builder.Object] private readonly ComboBox cbEventType;

        [Builder.Object] private readonly ComboBox cbMacros;
        [Builder.Object] private readonly Button butBrowseMacro;
        [Builder.Object] private readonly CheckButton chkWaitForExit;

        public ConnectionEventsSettingsBeforeCloseView(Connection connection) : base(connection, ConnectionEditMode.DefaultSettings, GetGladePath())
        {
            LoadDataInControls();
            // Runs after loading because visibility depends on the loaded event type and macro.
            SetControlState();
        }
        
        /// <summary>
        /// Reads the enum from column 1 of the active row, or NoEvent when no row is active.
        /// </summary>
        private ConnectionEventType EventType
        {
            get
            {
                if (cbEventType.GetActiveIter(out var iter))
                {
                    return (ConnectionEventType)cbEventType.Model.GetValue(iter, 1);
                }

                return ConnectionEventType.NoEvent;
            }
        }
        
        /// <summary>
        /// The getter returns the Connection in column 1 of the active macro row, or null. The
        /// setter selects the first row with a matching ID and ends the walk by returning true. An
        /// ID with no row leaves the selection unchanged.
        /// </summary>
        private Connection SelectedConnection
        {
            get
            {
                if (cbMacros.GetActiveIter(out var iter))
                {
                    var con = (Connection) cbMacros.Model.GetValue(iter, 1);
                    return con;
                }

                return null;
            }
            set
            {
                cbMacros.Model.Foreach((model, path, iter) =>
                {
                    if (((Connection)cbMacros.Model.GetValue(iter, 1)).ID != value.ID)
                    {
                        return false;
                    }
                    cbMacros.SetActiveIter(iter);
                    return true;
                });
            }
        }

        public Boolean Save()
        {
            // Always true, since SaveInConnection has no failing path.
            return SaveInConnection(Connection);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Events.BeforeDisconnectionEvent = EventType;
            // Only OpenMacro writes extra fields. An unlisted value falls through the switch
            // without error and still saves the event type.
            switch (connectionToSave.Events.BeforeDisconnectionEvent)
            {
                case ConnectionEventType.NoEvent:
                    break;
                case ConnectionEventType.OpenMacro:
                    // When no macro is selected, the stored macro ID is kept rather than cleared.
                    if (SelectedConnection != null)
                    {
                        connectionToSave.Events.BeforeDisconnectionMacroScriptID = SelectedConnection.ID.ToString();
                    }
                    connectionToSave.Events.BeforeDisconnectionWaitForExit = chkWaitForExit.Active;
                    break;
                case ConnectionEventType.PortKnockPreConnection:
                    break;
                case ConnectionEventType.PortKnockPostConnection:
                    break;
                case ConnectionEventType.PortKnockAfterDisconnection:
                    break;
                case ConnectionEventType.ShowNotification:
                    break;
                case ConnectionEventType.PortKnockAlways:
                    break;
            }
            return true;
        }
        
        /// <summary>
        /// Fills the event types, with the stored one selected, and the macros, with the stored
        /// macro selected.
        /// </summary>
        private void LoadDataInControls()
        {
            // Selects the stored before-disconnection event in the type combo.
            Client.Utils.WidgetUtils.PopulateLocalized<ConnectionEventType>(cbEventType, value => value == Connection.Events.BeforeDisconnectionEvent);
            // Fills the macro combo and passes the stored macro ID.
            Client.Helpers.UIHelper.LoadMacroScriptTools(Engine, cbMacros, Connection.Events.BeforeDisconnectionMacroScriptID);
            chkWaitForExit.Active = Connection.Events.BeforeDisconnectionWaitForExit;
        }

        private void SetControlState()
        {
            // The macro widgets show only for OpenMacro. The wait checkbox needs an active macro
            // row and an event type other than NoEvent, ShowNotification or PortKnockAlways.
            butBrowseMacro.Visible = cbMacros.Visible = EventType == ConnectionEventType.OpenMacro;
            chkWaitForExit.Visible = EventType != ConnectionEventType.NoEvent &&
                                     EventType != ConnectionEventType.ShowNotification &&
                                     EventType != ConnectionEventType.PortKnockAlways &&
                                     SelectedConnection != null;
        }

        private void OnBrowseMacro(object sender, EventArgs args)
        {
            // Combines the data source's macro tools with the global ones. A null result keeps the
            // current macro.
            var selectEntry = UIManager.ShowSelectEntry(EngineCurrencyManager.DataSourceEngine.MacroScriptTools
                .Concat(EngineCurrencyManager.GlobalEngine.GlobalMacroScriptTools).ToArray());
            if (selectEntry != null)
            {
                SelectedConnection = selectEntry;
            }
        }

        private void OnEventTypeChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        private void OnMacroChanged(object sender, EventArgs args)
        {
            SetControlState();
        }
    }
}
