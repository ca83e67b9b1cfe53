using System.CodeDom.Compiler;
using Foundation;
using AppKit;
using Client;
namespace Daldevel.RemoteDesktopManager
{
	[Register ("AboutWindow")]
	partial class AboutWindow
	{
		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
