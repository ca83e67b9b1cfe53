/*
 * Edits a connection's server home page URL. The constructor copies the stored URL into the entry.
 * Saving writes the entry text back and always succeeds. The web-search handler opens the entry
 * text in a browser after expanding variables against the connection.
 */
using System;
using Client.Views.Connections;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections
{
	public class ConnectionHomePageSettingsView : BaseConnectionSettingsView
	{
		#region Fields

		[UI] readonly Entry txtHomePage = null;

		#endregion

		#region Constructors

		public ConnectionHomePageSettingsView(ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.Connection connection)
			: base(engine, connection, ConnectionEditMode.Add)
		{
			LoadSettings();
		}

		#endregion

		#region Public Methods

		public override bool SaveInConnection(Daldevel.RemoteDesktopManager.Business.Connection connectionToSave)
		{
			// The text is stored unexpanded, whether or not it is empty.
			connectionToSave.MetaInformation.ServerHomePageUrl = txtHomePage.Text;

			return true;
		}

		#endregion

		#region Private Methods

		void LoadSettings()
		{
			txtHomePage.Text = Connection.MetaInformation.ServerHomePageUrl;
		}

		#endregion

		#region Events

		void OnWebSearch(object sender, EventArgs args)
		{
			Daldevel.RemoteDesktopManager.Kernel.WebBrowserService.OpenBrowser(VariableManager.ReplaceVariables(Engine, txtHomePage.Text, Connection, 0, true, false));
		}
		#endregion
	}
}
