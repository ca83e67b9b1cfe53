namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;
	
	[Register ("FileExplorerConnectionSettingsView")]
	partial class FileExplorerConnectionSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
	
}
