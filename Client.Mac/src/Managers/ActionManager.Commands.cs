using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The menus' tool commands: the password generator, the backup restore, the SSH key
	/// generator, a macro run on several sessions, the vault picker, the quick connection and the
	/// transfer of entries to another vault.
	/// </summary>
	public static partial class ActionManager
	{
		/// <summary>
		/// Opens the generator itself (UIService.ShowPasswordGenerator hands on to this member): the password
		/// shown when OK (Select, or Close without the select button) ends it, else null. security is the
		/// entry's SecurityConnectionModel, or null.
		/// </summary>
		public static string ShowPasswordGenerator(bool withSelectButton, object security)
		{
			using var controller = new PasswordGeneratorViewController(withSelectButton, security as SecurityConnectionModel, PasswordTemplateManager.CanEditShared);
			return controller.RunSheetForController() == System.Windows.Forms.DialogResult.OK ? controller.SelectedPassword : null;
		}

		/// <summary>
		/// The backup history of the current data source, in Restore mode.
		/// </summary>
		public static void ShowBackupRestoreWizard()
		{
			var controller = new BackupHistoryViewController(EngineCurrencyManager.DataSourceEngine);
			controller.LoadBackupHistory(EngineCurrencyManager.DataSourceEngine, BackupHistoryViewController.BackupHistoryMode.Restore);
			controller.RunSheetForController();
		}

		public static void ShowSShKeyGenerator()
		{
			new SSHKeyGeneratorViewController(true).RunSheetForController();
		}

		/// <summary>
		/// Runs the macro (a session tool) on each of the given sessions in turn.
		/// </summary>
		/// <summary>
		/// The transfer wizard over the current data source's entries, with the source's selection
		/// checked.
		/// </summary>
		public static void TransferToRepository(IConnectionSource source)
		{
			var engine = EngineCurrencyManager.DataSourceEngine;
			new TransferToRepositoryViewController(engine.Connections, source?.CurrentConnections, false).RunSheetForController();
		}

		/// <summary>
		/// A quick connection added from the add-entry command: the quick connect dialog.
		/// </summary>
		private static void AddQuickConnection(IConnectionSource source)
		{
			ShowQuickConnect();
		}

		/// <summary>
		/// The vault the user picks among the data source's vaults, starting at the given one; a
		/// cancelled pick keeps it.
		/// </summary>
		public static Business.Entities.RepositoryEntity SelectRepository(Business.Entities.RepositoryEntity current)
		{
			using var controller = new SelectRepositoryViewController(RepositoryManager.Repositories, current);
			return controller.RunSheetForController() == System.Windows.Forms.DialogResult.OK ? controller.Current : current;
		}

		public static void ExecuteMacroScriptBatch(Connection[] connections, Connection tool)
		{
			foreach (var connection in connections ?? [])
			{
				ExecuteMacroScript(connection, tool);
			}
		}
	}
}
