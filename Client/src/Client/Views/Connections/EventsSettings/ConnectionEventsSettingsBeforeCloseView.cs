/*
 * Lets the user choose the action that runs before a connection closes, and stores it in the
 * BeforeDisconnection fields of the connection's Events. The constructor loads the controls first
 * and then sets their visibility. The event-type and macro change handlers keep the visible
 * controls in step with the current choices. Both combo boxes keep their payload in model column
 * 1, which EventType and SelectedConnection read and SaveInConnection copies out.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.EventsSettings
{
    public partial class ConnectionEventsSettingsBeforeCloseView : BaseConnectionSettingsView
    {
	    [Builder.Object] readonly ListStore storeEventType;
	    [Builder.Object] readonly ComboBox cbEventType;
	    /// <summary>
	    /// Rows carry a Connection object in column 1. The setter of SelectedConnection finds a row
	    /// by comparing Connection IDs.
	    /// </summary>
	    [Builder.Object] readonly ComboBox cbMacros;
	    [Builder.Object] readonly Button butBrowseMacro;
	    [Builder.Object] readonly CheckButton chkWaitForExit;

        public ConnectionEventsSettingsBeforeCloseView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            LoadDataInControls();

            SetControlState();
        }

        ConnectionEventType EventType
        {
            get
            {
                // Returns NoEvent when no row is active, so SaveInConnection and SetControlState
                // never have to handle a missing value.
                if (!cbEventType.GetActiveIter(out var iter))
                    return ConnectionEventType.NoEvent;

                return (ConnectionEventType)cbEventType.Model.GetValue(iter, 1);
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
                // Stops at the first matching ID by returning true. If no row matches, the
                // selection is left untouched.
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
            // The event type is written even when it is NoEvent, which replaces any earlier
            // choice. Only RunMacro sets further fields.
            connectionToSave.Events.BeforeDisconnectionEvent = EventType;

            switch (connectionToSave.Events.BeforeDisconnectionEvent)
            {
                case ConnectionEventType.NoEvent:
                    break;
	            case ConnectionEventType.RunMacro:
		            // The script ID is changed only when a macro is active.
		            // BeforeDisconnectionWaitForExit is taken from the checkbox for RunMacro
		            // either way.
		            if (SelectedConnection != null)
		            {
			            connectionToSave.Events.BeforeDisconnectionMacroScriptID = SelectedConnection.ID.ToString();
		            }

		            connectionToSave.Events.BeforeDisconnectionWaitForExit = chkWaitForExit.Active;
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

            return true;
        }

        void SetControlState()
        {
            butBrowseMacro.Visible = cbMacros.Visible = (EventType == ConnectionEventType.RunMacro);

            // Requires an active macro row and an event other than NoEvent,
            // HideRemoteDesktopManager or SendMacro. For example, RunMacro with no macro chosen
            // hides the checkbox.
            chkWaitForExit.Visible = EventType != ConnectionEventType.NoEvent && EventType != ConnectionEventType.HideRemoteDesktopManager
                                                                              && EventType != ConnectionEventType.SendMacro && SelectedConnection != null;
        }

        void OnBrowseMacro(object sender, EventArgs args)
        {
	        // Combines the engine's macro scripts with the global ones into one array for the
	        // picker. A null return keeps the current macro.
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
