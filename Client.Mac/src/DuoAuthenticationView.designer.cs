using Foundation;
using AppKit;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DuoAuthenticationView")]
	partial class DuoAuthenticationView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
