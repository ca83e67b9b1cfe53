namespace Client
{
	/// <summary>
	/// A controller shown as a tab: its host (the main window or an undocked window) adds and
	/// removes the tab. A hidden tab keeps its host and comes back with ShowTab.
	/// </summary>
	public partial class BaseViewController
	{
		public ITabHost TabHost { get; private set; }

		public bool IsTabHidden { get; private set; }

		/// <summary>
		/// Set for a tab that goes before the others whenever it is added (the dashboard).
		/// </summary>
		public bool AlwaysInsertFirstInTabHost { get; set; }

		/// <summary>
		/// Moves the tab to another host, or out of any with null. batch is passed on to the old
		/// host's RemoveTab (true while a whole window closes).
		/// </summary>
		public void SetTabHost(ITabHost tabHost, bool batch)
		{
			if (TabHost != null && !IsTabHidden)
			{
				TabHost.RemoveTab(this, batch);
			}

			TabHost = tabHost;
			IsTabHidden = false;
			TabHost?.AddTab(this, AlwaysInsertFirstInTabHost);
		}

		public void HideTab()
		{
			if (IsTabHidden || TabHost == null)
			{
				return;
			}

			TabHost.RemoveTab(this);
			IsTabHidden = true;
		}

		/// <summary>
		/// Runs the controller as a dialog, a sheet over parent or a modal window when parent is null,
		/// and answers the button that closed it.
		/// </summary>
		public System.Windows.Forms.DialogResult ShowDialog(AppKit.NSWindow parent = null)
		{
			return Daldevel.RemoteDesktopManager.DialogHelper.RunSheetForController(this, parent);
		}

		public void ShowTab()
		{
			if (!IsTabHidden || TabHost == null)
			{
				return;
			}

			IsTabHidden = false;
			TabHost.AddTab(this, AlwaysInsertFirstInTabHost);
		}
	}
}
