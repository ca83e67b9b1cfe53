namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;
	
	[Register ("AddOnConnectionSettingsView")]
	partial class AddOnConnectionSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
	
}
