using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashboardCredentialView")]
	partial class DashboardCredentialView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
