namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("LoginUsernamePasswordView")]
	public partial class LoginUsernamePasswordView
	{
	}
}
