namespace Daldevel.RemoteDesktopManager
{
	public partial class SecurityManagementUserLockedTabViewController
	{
		/// <summary>
		/// The identifier of the list's one column, the locked user's name.
		/// </summary>
		private const string NameColumn = "Name";
	}
}
