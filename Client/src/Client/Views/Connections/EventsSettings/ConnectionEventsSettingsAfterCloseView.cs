using Client.Helpers;
using Client.Utils;
using Client.Views.Connections.Base;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Views.Connections.EventsSettings
{
    using UIHelper = Client.Helpers.UIHelper;

    /// <summary>
    /// The code-behind class for the ConnectionEventsSettingsAfterClose Gtk 3.24 widget.
    /// </summary>
    public partial class ConnectionEventsSettingsAfterCloseView : BaseConnectionSettingsView
    {
        #region Widgets

        /// <summary>
        /// The <see cref="ListStore"/> representing the 'storeEventType' widget.
        /// </summary>
        [Builder.Object]
        private readonly ListStore storeEventType;

        /// <summary>
        /// The <see cref="ComboBox"/> representing the 'cbEventType' widget.
        /// </summary>
        [Builder.Object]
        private readonly ComboBox cbEventType;

        /// <summary>
        /// The <see cref="ComboBox"/> representing the 'cbMacros' widget.
        /// </summary>
        [Builder.Object]
        private readonly ComboBox cbMacros;

        /// <summary>
        /// The <see cref="Button"/> representing the 'butBrowseMacro' widget.
        /// </summary>
        [Builder.Object]
        private readonly Button butBrowseMacro;

        /// <summary>
        /// The <see cref="CheckButton"/> representing the 'chkWaitForExit' widget.
        /// </summary>
        [Builder.Object]
        private readonly CheckButton chkWaitForExit;

        /// <summary>
        /// The <see cref="ComboBox"/> representing the 'cbProtocol' widget.
        /// </summary>
        [Builder.Object]
        private readonly ComboBox cbProtocol;

        /// <summary>
        /// The <see cref="SpinButton"/> representing the 'sbInterval' widget.
        /// </summary>
        [Builder.Object]
        private readonly SpinButton sbInterval;

        /// <summary>
        /// The <see cref="SpinButton"/> representing the 'sbVerboseLevel' widget.
        /// </summary>
        [Builder.Object]
        private readonly SpinButton sbVerboseLevel;

        /// <summary>
        /// The <see cref="Box"/> representing the 'boxPortKnocks' widget.
        /// </summary>
        [Builder.Object]
        private readonly Box boxPortKnocks;

        #endregion

        #region Members

        /// <summary>
        /// One instance for the view's lifetime, placed in boxPortKnocks by the constructor and
        /// read back on save.
        /// </summary>
        private readonly PortKnocksView portKnocksView = new PortKnocksView();

        #endregion

        #region Properties

        /// <summary>
        /// Column 1 of the event-type model holds the enum value; with no active row this reads as
        /// None.
        /// </summary>
        private ConnectionEventType EventType
        {
            get
            {
                if (cbEventType.GetActiveIter(out var iter))
                {
                    return (ConnectionEventType)cbEventType.Model.GetValue(iter, 1);
                }

                return ConnectionEventType.None;
            }
        }

        /// <summary>
        /// Column 1 of the macro model must hold a Connection. Reading gives null when nothing is
        /// selected.
        /// </summary>
        private Connection SelectedConnection
        {
            get
            {
                if (!cbMacros.GetActiveIter(out var iter))
                {
                    return null;
                }

                return (Connection)cbMacros.Model.GetValue(iter, 1);
            }
            // Selects the first row whose ID matches; value must not be null, and when no row
            // matches the selection stays as it was.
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

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Public constructor for the ConnectionEventsSettingsAfterClose class.
        /// </summary>
        public ConnectionEventsSettingsAfterCloseView(ConnectionEngine engine, Connection connection)
            : base(engine, connection, ConnectionEditMode.Normal, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/EventsSettings/ConnectionEventsSettingsAfterCloseView.cs")
        {
            // The port-knock view is attached before LoadSettings fills it.
            boxPortKnocks.Add(portKnocksView);

            LoadSettings();
            // Runs after loading so visibility matches the loaded event type and macro.
            SetControlState();
        }

        /// <summary>
        /// The page on the current UI engine, as the events settings view builds it.
        /// </summary>
        public ConnectionEventsSettingsAfterCloseView(Connection connection)
            : this(null, connection)
        {
        }

        #endregion

        #region ISaveConnection

        /// <summary>
        /// Saves any changes to the connection.
        /// </summary>
        /// <param name="connectionToSave">The connection to save.</param>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Port-knock settings are written for every accepted event type; RunMacro also stores
            // the macro and wait flag, then continues into them via goto. Any value not listed
            // throws ArgumentOutOfRangeException.
            connectionToSave.Events.AfterDisconnectionEvent = EventType;

            switch (connectionToSave.Events.AfterDisconnectionEvent)
            {
                case ConnectionEventType.RunMacro:
                    // With no macro selected, the stored script ID keeps its earlier value.
                    if (SelectedConnection != null)
                    {
                        connectionToSave.Events.AfterDisconnectionMacroScriptID = SelectedConnection.ID.ToString();
                    }
                    connectionToSave.Events.AfterDisconnectionWaitForExit = chkWaitForExit.Active;
                    goto case ConnectionEventType.None;
                default:
                    throw new ArgumentOutOfRangeException();
                case ConnectionEventType.None:
                case ConnectionEventType.Minimize:
                case ConnectionEventType.Restore:
                case ConnectionEventType.HardKill:
                case ConnectionEventType.Disconnect:
                case ConnectionEventType.Reconnect:
                    connectionToSave.Events.AfterDisconnectionPortKnocks = portKnocksView.PortKnocks.ToArray();
                    connectionToSave.Events.AfterDisconnectionPortKnockInterval = sbInterval.ValueAsInt;
                    connectionToSave.Events.AfterDisconnectionPortKnockVerboseLevel = sbVerboseLevel.ValueAsInt;
                    connectionToSave.Events.AfterDisconnectionPortKnockProtocol = GetProtocol();
                    return true;
            }
        }

        /// <summary>
        /// Saves into this view's own Connection rather than a caller-supplied one.
        /// </summary>
        public bool Save()
        {
            return SaveInConnection(Connection);
        }

        #endregion

        #region Functions

        /// <summary>
        /// Loads the settings for the <see cref="ConnectionEventsSettingsAfterCloseView"/>.
        /// </summary>
        private void LoadSettings()
        {
            cbEventType.PopulateLocalized<ConnectionEventType>(value => value == Connection.Events.AfterDisconnectionEvent,
                new List<ConnectionEventType>
                {
                    ConnectionEventType.Minimize, ConnectionEventType.Restore, ConnectionEventType.HardKill,
                    ConnectionEventType.Disconnect, ConnectionEventType.Reconnect
                });

            UIHelper.LoadMacroScriptTools(Engine, cbMacros, Connection.Events.AfterDisconnectionMacroScriptID);

            chkWaitForExit.Active = Connection.Events.AfterDisconnectionWaitForExit;
            portKnocksView.LoadSettings(Connection.Events.AfterDisconnectionPortKnocks);
            sbInterval.Value = Connection.Events.AfterDisconnectionPortKnockInterval;
            sbVerboseLevel.Value = Connection.Events.AfterDisconnectionPortKnockVerboseLevel;
            FillProtocol();
        }

        /// <summary>
        /// Sets the visibility state of the appropriate controls.
        /// </summary>
        private void SetControlState()
        {
            // The macro picker and browse button appear only for RunMacro.
            butBrowseMacro.Visible = cbMacros.Visible = EventType == ConnectionEventType.RunMacro;

            // Hidden for None, Disconnect and Reconnect, and for every type while no macro is
            // selected; e.g. Minimize with no macro hides it.
            chkWaitForExit.Visible = EventType != ConnectionEventType.None &&
                                     EventType != ConnectionEventType.Disconnect &&
                                     EventType != ConnectionEventType.Reconnect &&
                                     SelectedConnection != null;
        }

        /// <summary>
        /// Fills the Internet Protocol combobox with values.
        /// </summary>
        private void FillProtocol()
        {
            cbProtocol.PopulateLocalized<InternetProtocol>(
                value => value == Connection.Events.AfterDisconnectionPortKnockProtocol);
        }

        /// <summary>
        /// Gets the currently selected Internet Protocol.
        /// </summary>
        /// <returns>An <see cref="InternetProtocol"/> value representing the currently selected Internet Protocol.</returns>
        private InternetProtocol GetProtocol()
        {
            // Falls back to the default protocol when no protocol row is active.
            if (!cbProtocol.GetActiveIter(out var iter))
            {
                return InternetProtocol.Default;
            }

            return (InternetProtocol)cbProtocol.Model.GetValue(iter, 1);
        }

        #endregion

        #region Events

        /// <summary>
        /// Event triggered when the Browse button is clicked.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="args">Contains information about the event.</param>
        private void OnBrowseMacro(object sender, EventArgs args)
        {
            // Offers both the engine's and the global macro tools; a null return leaves the
            // selection unchanged.
            var connection = UIManager.ShowSelectEntry(Engine, Engine.MacroScriptTools.Concat(Engine.GlobalEngine.GlobalMacroScriptTools).ToArray());

            if (connection != null)
            {
                SelectedConnection = connection;
            }
        }

        /// <summary>
        /// Event triggered when the Event Type changes.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="args">Contains information about the event.</param>
        private void OnEventTypeChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        /// <summary>
        /// Event triggered when the Macro changes.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="args">Contains information about the event.</param>
        private void OnMacroChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        #endregion
    }
}
