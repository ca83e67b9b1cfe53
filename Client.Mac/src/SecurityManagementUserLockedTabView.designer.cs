namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;

	[Register ("SecurityManagementUserLockedTabView")]
	partial class SecurityManagementUserLockedTabView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
