/*
 * Base for SSH shell connection settings pages: it keeps the connection given at construction, and
 * Save writes the page's values into that connection through the SaveInConnection override each
 * subclass supplies.
 */
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Interfaces;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings;

public abstract class BaseSshShellConnectionSettingsView : BaseView, IConnectionSettingPage
{
	public Connection Connection { get; set; }

	public bool Save()
	{
		return SaveInConnection(Connection);
	}

	public abstract bool SaveInConnection(Connection connection);

	protected BaseSshShellConnectionSettingsView(ConnectionEngine engine, Connection connection, [CallerFilePath] string path = null)
		: base(engine, path)
	{
		Connection = connection;
	}
}
