namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The credential an SSH session logs in with: the entry's own, or, when the entry always asks, the one the user
	/// types (null when the user cancels).
	/// </summary>
	public static class RebexHelper
	{
		public class SSHCredential
		{
			public string LoginName { get; set; }

			public string Password { get; set; }
		}

		public static SSHCredential GetCredential(string loginName, string password, bool alwaysAskForPassword)
		{
			if (!alwaysAskForPassword)
			{
				return new SSHCredential { LoginName = loginName, Password = password };
			}

			var login = Kernel.UIService.ShowLoginUsernamePassword(loginName, null);

			return login == null || login.Cancel ? null : new SSHCredential { LoginName = login.UserName, Password = login.Password };
		}
	}
}
