using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("SshTunnelGeneralTabView")]
    [GeneratedCode ("iOS Designer", "1.0")]
	partial class SshTunnelGeneralTabView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
