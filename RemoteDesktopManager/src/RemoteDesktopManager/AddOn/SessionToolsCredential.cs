/*
 * Plain holder for a user name, password and domain, with no logic.
 */
namespace RemoteDesktopManager.AddOn
{
	public class SessionToolsCredential
	{
		public SessionToolsCredential() { }

		public string UserName { get; set; }
		public string Password { get; set; }
		public string Domain { get; set; }
	}
}
