namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("PasswordListCredentialSettingsView")]
	public partial class PasswordListCredentialSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
