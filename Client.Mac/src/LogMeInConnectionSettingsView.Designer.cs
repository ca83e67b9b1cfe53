namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;
	
	[Register ("LogMeInConnectionSettingsView")]
	partial class LogMeInConnectionSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
	
}
