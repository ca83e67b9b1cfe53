using AppKit;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Forms;

namespace RemoteDesktopManager
{
	/// <summary>
	/// The main window as IMainForm's connection views: the macOS navigation holds the all-connections,
	/// private-vault and favorites trees; it has no PAM or global-vault tree, so those sources are null
	/// and their refresh has nothing to reload.
	/// </summary>
	public partial class MainWindowController : IAllConnectionView
	{
		public bool ForceRefreshConnectionView { get; set; } = true;

		public IAllConnectionView CurrentAllConnectionViewFrame => this;

		public ITreeConnectionSource FavoriteConnectionSource => NavigationViewController?.NavigationFavoriteViewController?.CurrentConnectionSource as ITreeConnectionSource;

		public ITreeConnectionSource GlobalConnectionSource => null;

		public ITreeConnectionSource PamConnectionSource => null;

		public ITreeConnectionSource PersonalConnectionSource => NavigationViewController?.NavigationPersonalConnectionTreeViewController?.ConnectionTreeViewController;

		public Theme Theme => Window?.ContentView != null && Window.ContentView.IsDarkMode() ? Theme.Dark : Theme.Light;

		/// <summary>
		/// Asks a yes/no question over the main window, as the business layer's UI service does.
		/// </summary>
		public static System.Windows.Forms.DialogResult AskQuestion(string message, bool doNotAskAgain)
		{
			return global::Client.MessageBox.ShowYesNoQuestionMessage(message, doNotAskAgain);
		}

		public void RefreshPamConnectionView(bool isFullLoad = true, bool saveStates = true)
		{
		}

		public void RefreshViewForce()
		{
			RefreshViewBase(true, false);
		}

		public void SaveStates(bool force)
		{
			NavigationViewController?.NavigationTreeViewController?.ConnectionTreeViewController?.SaveTreeState();
		}

		public void UpdateFavoritesAllowed()
		{
			RefreshFavoritesConnectionView();
		}
	}
}
