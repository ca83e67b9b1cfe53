using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The application-wide objects under the name the shared code reads them by (Program.MainForm,
	/// Program.MainMenuManager, ...). On macOS they are held by GlobalManager, which creates the menu
	/// managers in InitialiseMainMenu and the main form on first use; this class only hands them on.
	/// </summary>
	internal static partial class Program
	{
		public static MainMenuManager MainMenuManager => GlobalManager.MainMenuManager;

		public static EmbeddedMenuManager EmbeddedMenuManager => GlobalManager.EmbeddedMenuManager;

		public static IMainFormMac MainForm => GlobalManager.MainForm;

		public static bool MainFormReady => GlobalManager.MainFormReady;

		/// <summary>
		/// The connection source at the top of the window: the main form itself.
		/// </summary>
		public static IConnectionSource Root => GlobalManager.MainForm;

		/// <summary>
		/// The entry view the commands refresh: the main window's.
		/// </summary>
		public static IMainFormMac ConnectionView => GlobalManager.MainForm;

		/// <summary>
		/// The start's state as the data source list reads it: the data source a link asked to open, and whether
		/// the start has finished.
		/// </summary>
		public static class Properties
		{
			public static System.Guid AutoOpenDataSourceID => AutoOpenManager.DataSourceID;

			public static bool AllPhasesInitialized => Kernel.UIService.AllPhasesInitialized;
		}
	}
}
