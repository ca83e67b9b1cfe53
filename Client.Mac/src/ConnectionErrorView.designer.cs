using Foundation;
using System.CodeDom.Compiler;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ConnectionErrorView
	{
		private void ReleaseDesignerOutlets()
		{
		}
	}
}
