/*
 * Edits what an entry does before its connection opens: the event type, an optional macro with a
 * wait-for-exit flag, and port-knock settings. The constructor embeds a PortKnocksView, loads the
 * entry's before-connection fields into every control, and then sets widget visibility. The
 * event-type and macro change handlers re-run SetControlState. SaveInConnection writes the event
 * and macro fields according to the event type, then writes the port-knock fields unconditionally.
 * Save applies all of this to the view's own connection.
 */
using System;
using System.Linq;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

namespace Client.Views.Connections.EventsSettings
{
    /// <summary>
    /// Events before open settings are linked to this file
    /// </summary>
    public partial class ConnectionEventsSettingsBeforeOpenView : BaseConnectionSettingsView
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
        /// Added to boxPortKnocks in the constructor, filled by LoadSettings and read back by
        /// SaveInConnection.
        /// </summary>
        private readonly PortKnocksView portKnocksView = new PortKnocksView();

        public ConnectionEventsSettingsBeforeOpenView(Connection connection) : base(connection, ConnectionEditMode.DefaultSettings, GetGladePath())
        {
            // The knocks view is added before LoadSettings so the load fills a view that is
            // already in the box.
            boxPortKnocks.Add(portKnocksView);
            LoadSettings();
            // Runs last, because visibility depends on the event type and macro that LoadSettings
            // selects.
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
        /// setter selects the first row whose ID matches and stops by returning true. With no match
        /// the selection stays unchanged. The only caller checks for null first.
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
            connectionToSave.Events.BeforeConnectionEvent = EventType;
            // Only OpenMacro writes extra fields. Other listed cases and unlisted values store
            // only the event type.
            switch (connectionToSave.Events.BeforeConnectionEvent)
            {
                case ConnectionEventType.NoEvent:
                    break;
                case ConnectionEventType.OpenMacro:
                    // With no macro selected, the stored macro ID is kept, but the wait flag is
                    // still saved.
                    if (SelectedConnection != null)
                    {
                        connectionToSave.Events.BeforeConnectionMacroScriptID = SelectedConnection.ID.ToString();
                    }
                    connectionToSave.Events.BeforeConnectionWaitForExit = chkWaitForExit.Active;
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
            // Written for every event type, so even NoEvent stores the current knock list,
            // interval, verbose level and protocol.
            connectionToSave.Events.BeforeConnectionPortKnocks = portKnocksView.PortKnocks.ToArray();
            connectionToSave.Events.BeforeConnectionPortKnockInterval = sbInterval.ValueAsInt;
            connectionToSave.Events.BeforeConnectionPortKnockVerboseLevel = sbVerboseLevel.ValueAsInt;
            connectionToSave.Events.BeforeConnectionPortKnockProtocol = GetProtocol();

            return true;
        }
        
        /// <summary>
        /// Fills the controls from the entry's before-connection event, as the after-disconnection
        /// page does for its own.
        /// </summary>
        private void LoadSettings()
        {
            WidgetUtils.PopulateLocalized<ConnectionEventType>(cbEventType, value => value == Connection.Events.BeforeConnectionEvent);
            Client.Helpers.UIHelper.LoadMacroScriptTools(Engine, cbMacros, Connection.Events.BeforeConnectionMacroScriptID);
            chkWaitForExit.Active = Connection.Events.BeforeConnectionWaitForExit;
            // The knock list, interval and verbose level are loaded whatever the event type is,
            // matching the unconditional write on save.
            portKnocksView.LoadSettings(Connection.Events.BeforeConnectionPortKnocks);
            sbInterval.Value = Connection.Events.BeforeConnectionPortKnockInterval;
            sbVerboseLevel.Value = Connection.Events.BeforeConnectionPortKnockVerboseLevel;
            // Fills the protocol combo last, selecting the stored knock protocol.
            FillProtocol();
        }

        private void SetControlState()
        {
            // The macro widgets show only for OpenMacro. The wait checkbox needs an active macro
            // row and an event type other than NoEvent, ShowNotification or PortKnockAlways. For
            // example, OpenMacro with nothing picked hides it.
            butBrowseMacro.Visible = cbMacros.Visible = EventType == ConnectionEventType.OpenMacro;
            chkWaitForExit.Visible = EventType != ConnectionEventType.NoEvent &&
                                     EventType != ConnectionEventType.ShowNotification &&
                                     EventType != ConnectionEventType.PortKnockAlways &&
                                     SelectedConnection != null;
        }

        private void FillProtocol()
        {
            // Fills the combo with the localized InternetProtocol values. The predicate marks the
            // stored before-connection protocol as the default row.
            WidgetUtils.PopulateLocalized<InternetProtocol>(
                comboBox: cbProtocol,
                isDefault: value => value == Connection.Events.BeforeConnectionPortKnockProtocol);
        }

        /// <summary>
        /// The default protocol is returned when no protocol row is active.
        /// </summary>
        private InternetProtocol GetProtocol()
        {
            if (cbProtocol.GetActiveIter(out var iter))
            {
                return (InternetProtocol)cbProtocol.Model.GetValue(iter, 1);
            }

            return InternetProtocol.Default;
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

        /// <summary>
        /// Keeps the macro widgets and wait checkbox in step with the new event type.
        /// </summary>
        private void OnEventTypeChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        /// <summary>
        /// Re-checks the wait checkbox, which depends on a macro being selected.
        /// </summary>
        private void OnMacroChanged(object sender, EventArgs args)
        {
            SetControlState();
        }
    }
}
