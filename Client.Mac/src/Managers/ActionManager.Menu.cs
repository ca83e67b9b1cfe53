using System.Windows.Forms;

using Client;

namespace Daldevel.RemoteDesktopManager.Managers
{
	/// <summary>
	/// The application's menu commands that open a window or a sheet of the macOS front end.
	/// </summary>
	public static partial class ActionManager
	{
		public static void ShowAbout()
		{
			new AboutWindowController().ShowWindow(null);
		}

		public static void ShowOptions()
		{
			new OptionsWindowController(0).ShowWindow(null);
		}

		public static void ShowAdvancedSearch()
		{
			GlobalManager.GetAdvancedSearchBox()?.ToForm()?.ShowWindow(null);
		}

		public static void ShowMultiVaultAdvancedSearch()
		{
			GlobalManager.GetMultiVaultSearchBox()?.ToForm()?.ShowWindow(null);
		}

		/// <summary>
		/// Opens the recorded terminal session player on the given file; null lets the player ask for one.
		/// </summary>
		public static void ShowTrpPlayer(string fileName)
		{
			new TrpPlayerWindowController(fileName).ShowWindow(null);
		}

		public static void ShowPlayListManager()
		{
			DialogHelper.RunSheetForController(new PlayListManagerViewController());
		}

		public static void ShowQuickConnect()
		{
			DialogHelper.RunSheetForController(new QuickConnectViewController());
		}

		public static void ShowPasswordAnalyzer()
		{
			DialogHelper.RunSheetForController(new PasswordAnalyzerReportViewController());
		}

		public static void ShowBackupHistory()
		{
			DialogHelper.RunSheetForController(new BackupHistoryViewController(EngineCurrencyManager.DataSourceEngine));
		}

		/// <summary>
		/// Signs in to the online account; false when the sign-in failed or was cancelled.
		/// </summary>
		public static bool RDMOLogin(bool isFirstLogin = false)
		{
			return RDMOManager.Login(false, isFirstLogin);
		}

		public static void RDMOLogout()
		{
			RDMOManager.Logout(false);
		}
	}
}
