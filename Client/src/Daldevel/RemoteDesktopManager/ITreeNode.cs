/*
 * Contract for a tree node that exposes its children as a Foundation mutable array.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	public interface ITreeNode
	{
		Foundation.NSMutableArray Children { get; }
	}
}
