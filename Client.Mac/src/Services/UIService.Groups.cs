using System.Linq;
using Client;

namespace Daldevel.RemoteDesktopManager.Services
{
	public partial class UIService
	{
		/// <summary>
		/// The child of the node whose path is the group path walked so far; the node itself when
		/// no child is that group, so the walk ends on the deepest group found.
		/// </summary>
		private static ITreeListNode FindTreeNodeFromGroupName(ITreeListNode treeNode, string groupPath, string groupName)
		{
			return treeNode?.Nodes.Nodes.FirstOrDefault(n => n.FullPath == groupPath) ?? treeNode;
		}
	}
}
