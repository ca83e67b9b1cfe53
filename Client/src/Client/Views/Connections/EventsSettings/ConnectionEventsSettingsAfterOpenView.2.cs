/*
 * Edits what an entry does after its connection opens: the event type and, for OpenMacro, a macro
 * with a wait-for-exit flag. The constructor fills the controls from the entry's after-connection
 * fields and then sets widget visibility. The event-type and macro change handlers re-run
 * SetControlState. SaveInConnection writes the controls back, and Save applies it to the view's
 * own connection.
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
    /// Events After open settings are linked to this file
    /// </summary>
    public partial class ConnectionEventsSettingsAfterOpenView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly ListStore storeEventType;
        [Builder.Object] private readonly ComboBox cbEventType;

        [Builder.Object] private readonly ComboBox cbMacros;
        [Builder.Object] private readonly Button butBrowseMacro;
        [Builder.Object] private readonly CheckButton chkWaitForExit;

        public ConnectionEventsSettingsAfterOpenView(Connection connection) : base(connection, ConnectionEditMode.DefaultSettings, GetGladePath())
        {
            LoadDataInControls();
            // Runs after loading so that visibility matches the stored event and macro.
            SetControlState();
        }
        
        /// <summary>
        /// Column 1 of the active event row holds the enum. With no active row, NoEvent is reported
        /// and saved.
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
        /// setter selects the first row whose ID matches and stops the walk by returning true. With
        /// no match the selection is unchanged. The only caller checks for null first.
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
            // Always true, because SaveInConnection returns true on every path.
            return SaveInConnection(Connection);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Events.AfterConnectionEvent = EventType;
            // Only OpenMacro writes extra fields. Every other case, and any unlisted value, stores
            // just the event type.
            switch (connectionToSave.Events.AfterConnectionEvent)
            {
                case ConnectionEventType.NoEvent:
                    break;
                case ConnectionEventType.OpenMacro:
                    // Without a selected macro, the stored macro ID stays as it was while the wait
                    // flag is still written.
                    if (SelectedConnection != null)
                    {
                        connectionToSave.Events.AfterConnectionMacroScriptID = SelectedConnection.ID.ToString();
                    }
                    connectionToSave.Events.AfterConnectionWaitForExit = chkWaitForExit.Active;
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
            // The predicate marks the stored after-connection event as the selected row.
            Client.Utils.WidgetUtils.PopulateLocalized<ConnectionEventType>(cbEventType, value => value == Connection.Events.AfterConnectionEvent);
            Client.Helpers.UIHelper.LoadMacroScriptTools(Engine, cbMacros, Connection.Events.AfterConnectionMacroScriptID);
            // The checkbox is loaded even when it ends up hidden, so its stored state survives a
            // switch of event type.
            chkWaitForExit.Active = Connection.Events.AfterConnectionWaitForExit;
        }

        private void SetControlState()
        {
            // The macro widgets show only for OpenMacro. The wait checkbox needs an active macro
            // row and an event type other than NoEvent, ShowNotification or PortKnockAlways. For
            // example, PortKnockPreConnection with a macro row still active shows it.
            butBrowseMacro.Visible = cbMacros.Visible = EventType == ConnectionEventType.OpenMacro;
            chkWaitForExit.Visible = EventType != ConnectionEventType.NoEvent &&
                                     EventType != ConnectionEventType.ShowNotification &&
                                     EventType != ConnectionEventType.PortKnockAlways &&
                                     SelectedConnection != null;
        }

        private void OnBrowseMacro(object sender, EventArgs args)
        {
            // Lists the data source's macro tools followed by the global ones. A null result, for
            // example when nothing is picked, leaves the combo unchanged.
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
