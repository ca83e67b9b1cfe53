namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;
	
	[Register ("SecureCRTConnectionSettingsView")]
	partial class SecureCRTConnectionSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
	
}
