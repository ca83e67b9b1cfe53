/*
 * Edits what an entry does after its connection closes: the event type, an optional macro with a
 * wait-for-exit flag, and port-knock settings. The constructor embeds a PortKnocksView, calls
 * LoadSettings to fill the controls, and then sets widget visibility. The event-type and macro
 * change handlers re-run SetControlState, so the macro widgets and the wait checkbox follow the
 * current choices. SaveInConnection copies the controls into the entry's after-disconnection
 * fields, and Save applies it to the view's own connection.
 */
using System;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.EventsSettings
{
    /// <summary>
    /// Events After close settings are linked to this file
    /// </summary>
    public partial class ConnectionEventsSettingsAfterCloseView : BaseConnectionSettingsView
    {
        [Builder.Object] private readonly ListStore storeEventType;
        [Builder.Object] private readonly ComboBox cbEventType;

        [Builder.Object] private readonly ComboBox cbMacros;
        [Builder.Object] private readonly Button butBrowseMacro;
        [Builder.Object] private readonly CheckButton chkWaitForExit;

        [Builder.Object] private readonly ComboBox cbProtocol;
        [Builder.Object] private readonly SpinButton sbInterval;

        [Builder.Object] private readonly SpinButton sbVerboseLevel;
        [Builder.Object] private readonly Box boxPortKnocks;

        /// <summary>
        /// Placed inside boxPortKnocks by the constructor; SaveInConnection reads its PortKnocks
        /// list.
        /// </summary>
        private readonly PortKnocksView portKnocksView = new PortKnocksView();

        public ConnectionEventsSettingsAfterCloseView(Connection connection) : base(connection, ConnectionEditMode.DefaultSettings, GetGladePath())
        {
            boxPortKnocks.Add(portKnocksView);
            // SetControlState runs after this so that visibility reflects the rows that are active
            // once the controls are filled.
            LoadSettings();
            SetControlState();
        }

        /// <summary>
        /// Reads the enum in column 1 of the active event row. With no active row it reports
        /// NoEvent, so an empty combo saves as no event.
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
        /// The getter returns the Connection in column 1 of the active macro row, or null when no
        /// row is active. The setter selects the first row whose ID matches and stops the walk by
        /// returning true. With no match the selection stays as it was. The only caller checks for
        /// null first.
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
        
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The event type is assigned before the switch. A value outside the listed cases
            // throws ArgumentOutOfRangeException after that assignment.
            connectionToSave.Events.AfterDisconnectionEvent = EventType;
            switch (connectionToSave.Events.AfterDisconnectionEvent)
            {
                case ConnectionEventType.NoEvent:
                    break;
                case ConnectionEventType.OpenMacro:
                    // With no macro chosen, the stored macro ID is left as it was, but the wait
                    // flag is still written.
                    if (SelectedConnection != null)
                    {
                        connectionToSave.Events.AfterDisconnectionMacroScriptID = SelectedConnection.ID.ToString();
                    }
                    connectionToSave.Events.AfterDisconnectionWaitForExit = chkWaitForExit.Active;
                    break;
                case ConnectionEventType.PortKnockPreConnection:
                case ConnectionEventType.PortKnockPostConnection:
                case ConnectionEventType.PortKnockAfterDisconnection:
                case ConnectionEventType.ShowNotification:
                case ConnectionEventType.PortKnockAlways:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // These port-knock fields are written for every event type, so choosing NoEvent still
            // stores the current knock list, interval, verbose level and protocol.
            connectionToSave.Events.AfterDisconnectionPortKnocks = portKnocksView.PortKnocks.ToArray();
            connectionToSave.Events.AfterDisconnectionPortKnockInterval = sbInterval.ValueAsInt;
            connectionToSave.Events.AfterDisconnectionPortKnockVerboseLevel = sbVerboseLevel.ValueAsInt;
            connectionToSave.Events.AfterDisconnectionPortKnockProtocol = GetProtocol();

            return true;
        }

        private void SetControlState()
        {
            // The macro combo and browse button show only for OpenMacro. The wait checkbox needs
            // an active macro row and an event type other than NoEvent, ShowNotification or
            // PortKnockAlways. For example, OpenMacro with no macro picked hides the checkbox.
            butBrowseMacro.Visible = cbMacros.Visible = EventType == ConnectionEventType.OpenMacro;
            chkWaitForExit.Visible = EventType != ConnectionEventType.NoEvent &&
                                     EventType != ConnectionEventType.ShowNotification &&
                                     EventType != ConnectionEventType.PortKnockAlways &&
                                      SelectedConnection != null;
        }

        private void FillProtocol()
        {
            // Selects the row equal to the stored after-disconnection knock protocol.
            WidgetUtils.PopulateLocalized<InternetProtocol>(
                comboBox: cbProtocol,
                selectionIndexPredicate: value => value == Connection.Events.AfterDisconnectionPortKnockProtocol);
        }

        private InternetProtocol GetProtocol()
        {
            if (cbProtocol.GetActiveIter(out var iter))
            {
                return (InternetProtocol)cbProtocol.Model.GetValue(iter, 1);
            }

            // Used when no protocol row is active.
            return InternetProtocol.Hostname;
        }

        private void OnBrowseMacro(object sender, EventArgs args)
        {
            // Lists the data source's macro tools followed by the global ones. A null result
            // leaves the current macro selected.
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
        /// <summary>
        /// Writes into the connection this view was built for.
        /// </summary>
        public Boolean Save()
        {
            return SaveInConnection(Connection);
        }

    }
}
