namespace Daldevel.RemoteDesktopManager
{
	using Foundation;
	using System.CodeDom.Compiler;

	[Register ("OTPCredentialSettingsView")]
	partial class OTPCredentialSettingsView
	{
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
