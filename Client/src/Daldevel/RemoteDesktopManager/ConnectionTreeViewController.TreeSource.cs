using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ConnectionTreeViewController
	{
		public new ConnectionTreeView View => (ConnectionTreeView)base.View;

		/// <summary>
		/// The tree source's name for CurrentCustomFolder.
		/// </summary>
		public string CurrentSelectedCustomFolder => this.CurrentCustomFolder;

		public bool IsCustomFolderSelected => this.HasSelection && this.SelectedNode.Tag is ICustomConnectionFolder;

		public void SelectConnections(Connection[] connections)
		{
			this.SelectConnections(connections, false);
		}
	}
}
