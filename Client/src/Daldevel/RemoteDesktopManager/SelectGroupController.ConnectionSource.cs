using System.Collections.Generic;
using System.Linq;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager {
	/// <summary>
	/// The rest of the entry-source contract. The dialog only picks a folder: what it has no use
	/// for is logged as not implemented, as its entry selection is.
	/// </summary>
	public partial class SelectGroupController {
		public ITreeList TreeView => this.ConnectionListViewModel.TreeView;

		public ITreeListNode[] CurrentSelectedNodes => this.SelectedNodes;

		/// <summary>
		/// The dialog lists no custom folders.
		/// </summary>
		public bool IsCustomFolderSelected => false;

		public string CurrentSelectedCustomFolder => null;

		/// <summary>
		/// The entries under the node, nested folders included; with includeConnectionGroup, the
		/// folders' own group entries too.
		/// </summary>
		public Connection[] GetGroupConnections(ITreeListNode nodeParam, bool includeConnectionGroup) {
			var connections = new List<Connection>();

			if (includeConnectionGroup) {
				var groupConnection = EngineCurrencyManager.DataSourceEngine.FindConnectionGroup(nodeParam.Tag as string);
				if (groupConnection != null) {
					connections.Add(groupConnection);
				}
			}

			foreach (ITreeListNode node in nodeParam.Nodes) {
				if (node.Tag is Connection connection) {
					connections.Add(connection);
				} else {
					connections.AddRange(this.GetGroupConnections(node, includeConnectionGroup));
				}
			}

			return connections.ToArray();
		}

		public void SelectConnections(Connection[] connections) {
			this.SelectConnections(connections, false);
		}

		public void SelectGroup(string groupName, ConnectionRootType connectionRootType) {
			LogManager.LogSilentError("Not Implemented.", true);
		}

		public void ExpandGroup(string groupName, ConnectionRootType connectionRootType) {
			LogManager.LogSilentError("Not Implemented.", true);
		}

		public void BeginRename() {
			LogManager.LogSilentError("Not Implemented.", true);
		}

		public void BeginRefreshView(bool checkOnline) {
			LogManager.LogSilentError("Not Implemented.", true);
		}

		public void EndRefreshView(bool checkOnline) {
			LogManager.LogSilentError("Not Implemented.", true);
		}

		public void RefreshView(bool checkOnline = false) {
			LogManager.LogSilentError("Not Implemented.", true);
		}

		public void RefreshViewChangeRepository(bool checkOnline) {
			LogManager.LogSilentError("Not Implemented.", true);
		}

		public void NotifyCurrentConnectionListChanged() {
		}
	}
}
