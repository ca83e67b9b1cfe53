// WARNING


using System.CodeDom.Compiler;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SecurityManagementRepositoriesTabView")]
	partial class SecurityManagementRepositoriesTabView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
