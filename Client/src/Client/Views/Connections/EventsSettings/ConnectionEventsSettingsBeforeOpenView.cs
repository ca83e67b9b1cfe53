/*
 * Lets the user choose the action that runs before a connection opens, and sets port-knock options
 * that are saved together with it. The constructor places a PortKnocksView inside boxPortKnocks,
 * loads the settings and then sets which controls are visible. EventType, SelectedConnection and
 * GetProtocol read column 1 of the active row in their combo boxes. SaveInConnection writes the
 * event fields for the chosen type. It then writes the port-knock list, interval, verbose level
 * and protocol for every event type.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.EventsSettings
{
    public partial class ConnectionEventsSettingsBeforeOpenView : BaseConnectionSettingsView
    {
	    [Builder.Object] readonly ListStore storeEventType;
	    [Builder.Object] readonly ComboBox cbEventType;
	    [Builder.Object] readonly ComboBox cbMacros;
	    [Builder.Object] readonly Button butBrowseMacro;
	    [Builder.Object] readonly CheckButton chkWaitForExit;
	    [Builder.Object] readonly ComboBox cbProtocol;
	    [Builder.Object] readonly SpinButton sbInterval;
	    [Builder.Object] readonly SpinButton sbVerboseLevel;

	    [Builder.Object] readonly Box boxPortKnocks;

        /// <summary>
        /// Created along with the view and added to boxPortKnocks in the constructor. Its
        /// PortKnocks are read back when saving.
        /// </summary>
        readonly PortKnocksView portKnocksView = new PortKnocksView();
        public ConnectionEventsSettingsBeforeOpenView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            // Added before LoadSettings, so the nested view is already in place when the settings
            // are loaded.
            boxPortKnocks.Add(portKnocksView);
            LoadSettings();

            SetControlState();
        }

        ConnectionEventType EventType
        {
            get
            {
                // Returns the value in column 1 of the active row, or NoEvent when nothing is
                // selected.
                if (cbEventType.GetActiveIter(out var iter))
                    return (ConnectionEventType)cbEventType.Model.GetValue(iter, 1);
                
                return ConnectionEventType.NoEvent;
            }
        }

        Connection SelectedConnection
        {
            get
            {
                if (!cbMacros.GetActiveIter(out var iter))
                    return null;

                return (Connection)cbMacros.Model.GetValue(iter, 1);
            }
            set
            {
                // Selects the first row whose Connection ID equals the given one. Returning true
                // stops the walk, and if no row matches, the selection does not change.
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

        public bool Save()
        {
            return SaveInConnection(Connection);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.Events.BeforeConnectionEvent = EventType;

            switch (connectionToSave.Events.BeforeConnectionEvent)
            {
                case ConnectionEventType.NoEvent:
                    break;
	            case ConnectionEventType.RunMacro:
		            // With no macro selected, BeforeConnectionMacroScriptID keeps its earlier
		            // value, while the wait flag is still written from the checkbox.
		            if (SelectedConnection != null)
		            {
			            connectionToSave.Events.BeforeConnectionMacroScriptID = SelectedConnection.ID.ToString();
		            }

		            connectionToSave.Events.BeforeConnectionWaitForExit = chkWaitForExit.Active;
		            break;
	            case ConnectionEventType.Notepad:
		            break;
	            case ConnectionEventType.Execute:
		            break;
	            case ConnectionEventType.Disconnect:
		            break;
	            case ConnectionEventType.HideRemoteDesktopManager:
		            break;
	            case ConnectionEventType.SendMacro:
		            break;
            }
            
            // These four assignments run whatever event type was chosen. For example, with NoEvent
            // the port knocks, interval, verbose level and protocol are still stored.
            connectionToSave.Events.BeforeConnectionPortKnocks = portKnocksView.PortKnocks.ToArray();
            connectionToSave.Events.BeforeConnectionPortKnockInterval = sbInterval.ValueAsInt;
            connectionToSave.Events.BeforeConnectionPortKnockVerboseLevel = sbVerboseLevel.ValueAsInt;
            connectionToSave.Events.BeforeConnectionPortKnockProtocol = GetProtocol();

            return true;
        }

        void SetControlState()
        {
            butBrowseMacro.Visible = cbMacros.Visible = (EventType == ConnectionEventType.RunMacro);

            // Same rule as for the other event pages: the checkbox shows only with an active macro
            // and an event other than NoEvent, HideRemoteDesktopManager or SendMacro.
            chkWaitForExit.Visible = EventType != ConnectionEventType.NoEvent && EventType != ConnectionEventType.HideRemoteDesktopManager
                                                                              && EventType != ConnectionEventType.SendMacro && SelectedConnection != null;
        }

        void FillProtocol()
        {
            // Fills the combo box with the localized InternetProtocol values, passing a predicate
            // that matches the protocol already stored on the connection.
            cbProtocol.PopulateLocalized<InternetProtocol>(value => value == Connection.Events.BeforeConnectionPortKnockProtocol);
        }

        InternetProtocol GetProtocol()
        {
            // If no protocol row is active, Auto is saved.
            if (!cbProtocol.GetActiveIter(out var iter))
                return InternetProtocol.Auto;

            return (InternetProtocol)cbProtocol.Model.GetValue(iter, 1);
        }

        void OnBrowseMacro(object sender, EventArgs args)
        {
	        // Offers the engine's macro scripts and then the global ones in a single list. Only a
	        // non-null choice replaces the selected macro.
	        var connection = UIManager.ShowSelectEntry(Engine, Engine.MacroScriptTools.Concat(Engine.GlobalEngine.GlobalMacroScriptTools).ToArray(), "");
	        
            if (connection != null)
            {
                SelectedConnection = connection;
            }
        }

        void OnEventTypeChanged(object sender, EventArgs args)
        {
            SetControlState();
        }

        void OnMacroChanged(object sender, EventArgs args)
        {
            SetControlState();
        }
    }
}
