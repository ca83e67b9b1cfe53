using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// Names the macOS pieces call for members this class holds under another name.
	/// </summary>
	public static partial class ActionManager
	{
		private static void EditSecurityAndTeamMemberManagement(SecurityManagementOpenMode mode, SecurityManagementOpenMode[] route, string path)
			=> InternalOpenSecurityManagement(mode, route, path);

		public static ConnectionResult OpenConnection(Connection connection, OpenConnectionMode mode)
			=> OpenConnection(connection, new OpenConnectionParameter(mode));

		/// <summary>
		/// Opens the entries from the main window, the source of the macOS menu commands.
		/// </summary>
		public static ConnectionResult OpenConnections(Connection[] connections, OpenConnectionMode mode)
			=> OpenConnections(connections, mode, GlobalManager.MainForm);

		/// <summary>
		/// The macOS menu's export call forms: true for the XML export, false for the .rdm connection file.
		/// </summary>
		public static void ExportAllConnections(bool xml) => ExportAllConnections(ExportFormat(xml));

		public static void ExportCurrentConnections(IConnectionSource source, bool xml) => ExportCurrentConnections(source, ExportFormat(xml));

		private static SerializationFormat ExportFormat(bool xml) => xml ? SerializationFormat.Xml : SerializationFormat.RDMConnection;

		public static bool AddSubConnection(Connection parent, Connection connection) => AddSubConnection(parent, connection, true);

		public static void ExecuteMacroScript(Connection currentConnection, Connection sessionTool)
			=> ExecuteMacroScript(currentConnection, sessionTool, ExecuteMacroScriptMode.Default);

		/// <summary>
		/// The entry's after-connection typing macro, which the action service runs.
		/// </summary>
		public static void ExecuteTypingMacro(Connection connection, ExecuteMacroScriptMode mode = ExecuteMacroScriptMode.Default, ConnectionEngine engine = null)
			=> Kernel.ActionService.ExecuteTypingMacro(connection, mode, engine);

		public static void ExecuteEntry(Connection connection) => ExecuteEntry(connection, OpenConnectionMode.Default);

		/// <summary>
		/// Copies of a credential or folder entry's own values (ActionManager.CheckInAndCopy's names for ActionManager.ClipboardAndOpen's helpers).
		/// </summary>
		private static void CopyPasswordCredentialHelp(Connection connection) => CopyPasswordToClipboard(connection);

		private static void CopyUserNameAndPasswordCredentialHelp(Connection connection) => CopyCredentialUserNameAndPassword(connection);

		private static void CopyUserNameAndPasswordIndependentCredential(Connection connection) => CopyCredentialUserNameAndPassword(connection);

		/// <summary>
		/// After an entry is added: the main window's tree is reloaded (sorted) and the entry, or the folder, is
		/// selected in it (AfterAddRefresh is the GTK pieces' name for it).
		/// </summary>
		/// <summary>
		/// Deletes the online drive's local file, retrying while it is locked (20 tries, 100 ms apart); the other
		/// version's DeleteOnlineDriveFile(string).
		/// </summary>
		private static bool DeleteOnlineDriveRemoteFile(string path)
		{
			for (int tries = 20; tries > 0; tries--)
			{
				try
				{
					UIManager.Sleep(100);
					System.IO.File.Delete(path);
					LogManager.LogInfo("Offline file - file has been deleted");
					return true;
				}
				catch (System.IO.IOException)
				{
					LogManager.LogInfo("Offline file - file is locked");
				}
			}

			return false;
		}

		private static void AfterAddRefresh(Connection connection) => SortAndReloadInView(connection);

		private static void SortAndReloadInView(Connection connection)
		{
			var view = GlobalManager.MainForm;
			view.RefreshView(false);

			if (connection.ConnectionType == ConnectionType.Group)
			{
				view.SelectGroup(connection.Group, ConnectionRootType.Default);
			}
			else
			{
				view.SelectConnection(connection);
			}
		}
	}
}
