namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;
	
	partial class HostConnectionSettingsViewController
	{
		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}
		}
	}
	
}
