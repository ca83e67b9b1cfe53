/*
 * Lets the user choose the action that runs after a connection opens, and writes that choice into
 * the connection's Events. The constructor fills the controls and then sets which of them are
 * visible. Changing the event type or the macro calls SetControlState again to update visibility.
 * EventType and SelectedConnection read column 1 of the active row in each combo box, and
 * SaveInConnection copies them into the AfterConnection fields.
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
    public partial class ConnectionEventsSettingsAfterOpenView : BaseConnectionSettingsView
    {
	    [Builder.Object] readonly ListStore storeEventType;
	    [Builder.Object] readonly ComboBox cbEventType;
	    /// <summary>
	    /// Each row holds a Connection object in column 1, and both the getter and the setter of
	    /// SelectedConnection depend on that column.
	    /// </summary>
	    [Builder.Object] readonly ComboBox cbMacros;
	    [Builder.Object] readonly Button butBrowseMacro;
	    [Builder.Object] readonly CheckButton chkWaitForExit;

        public ConnectionEventsSettingsAfterOpenView(ConnectionEngine engine, Connection connection) : base(engine, connection)
        {
            LoadDataInControls();

            // Runs after LoadDataInControls, so visibility is based on the loaded event type and
            // macro rather than on empty combo boxes.
            SetControlState();
        }

        ConnectionEventType EventType
        {
            get
            {
                // If no row is active, the event is treated as NoEvent.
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
                // Visits each row and stops at the first row whose Connection has the same ID,
                // because returning true ends the Foreach. If no row matches, the current
                // selection stays as it is.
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
            connectionToSave.Events.AfterConnectionEvent = EventType;

            switch (connectionToSave.Events.AfterConnectionEvent)
            {
                case ConnectionEventType.NoEvent:
                    break;
	            case ConnectionEventType.RunMacro:
		            // If no macro is selected, the stored script ID keeps its earlier value, but
		            // the wait flag below is still written. For example, RunMacro with no active
		            // row leaves AfterConnectionMacroScriptID unchanged and sets
		            // AfterConnectionWaitForExit from the checkbox.
		            if (SelectedConnection != null)
		            {
			            connectionToSave.Events.AfterConnectionMacroScriptID = SelectedConnection.ID.ToString();
		            }

		            connectionToSave.Events.AfterConnectionWaitForExit = chkWaitForExit.Active;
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

            // The checkbox is shown only when a macro row is active and the event is not NoEvent,
            // HideRemoteDesktopManager or SendMacro. For example, Execute with a macro still
            // selected shows it.
            chkWaitForExit.Visible = EventType != ConnectionEventType.NoEvent && EventType != ConnectionEventType.HideRemoteDesktopManager
                                                                              && EventType != ConnectionEventType.SendMacro && SelectedConnection != null;
        }

        void OnBrowseMacro(object sender, EventArgs args)
        {
	        // Shows the engine's own macro scripts followed by the global ones as a single list. A
	        // null result leaves the combo box unchanged.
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
