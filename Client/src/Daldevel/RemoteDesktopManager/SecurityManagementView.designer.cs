using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[GeneratedCode("iOS Designer", "1.0")]
	partial class SecurityManagementView
	{
		void ReleaseDesignerOutlets()
		{
		}
	}
}
