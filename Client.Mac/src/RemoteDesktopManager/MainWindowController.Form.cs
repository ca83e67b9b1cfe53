using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager
{
	/// <summary>
	/// The main window as a form and as a connection source: the source members forward to the
	/// navigation's current connection source, as OnAfterLoadConnections does.
	/// </summary>
	public partial class MainWindowController
	{
		public bool IsMiniaturized => Window != null && Window.IsMiniaturized;

		public TreeListNode SelectedNode => NavigationViewController?.CurrentConnectionSource?.SelectedNode;

		public string SelectedNodeKey => NavigationViewController?.CurrentConnectionSource?.SelectedNodeKey;

		public void BeginRefreshView(bool checkOnline)
		{
			NavigationViewController?.CurrentConnectionSource?.BeginRefreshView(checkOnline);
		}

		public void EndRefreshView(bool checkOnline)
		{
			NavigationViewController?.CurrentConnectionSource?.EndRefreshView(checkOnline);
		}

		public void SelectConnections(Connection[] connections)
		{
			SelectConnections(connections, false);
		}

		public BaseWindowController ToForm()
		{
			return this;
		}
	}
}
