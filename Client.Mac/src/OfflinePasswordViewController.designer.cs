using Foundation;
using System.CodeDom.Compiler;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class OfflinePasswordViewController
	{
		private void ReleaseDesignerOutlets()
		{
			if ((object)headerView != null)
			{
				headerView.Dispose();
				headerView = null;
			}
		}
	}
}
