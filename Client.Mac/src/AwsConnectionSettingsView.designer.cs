namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("AwsConnectionSettingsView")]
	partial class AwsConnectionSettingsView
	{
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
