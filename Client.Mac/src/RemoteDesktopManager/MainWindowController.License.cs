using Daldevel.RemoteDesktopManager.Properties;

namespace RemoteDesktopManager
{
	public partial class MainWindowController
	{
		/// <summary>
		/// Asked when the data source's licence has expired: whether a licence was entered that lets the action go
		/// on. No licence key exists here (RegistrationManager refuses), so none is entered: the user is told the
		/// licence is expired and the answer is false.
		/// </summary>
		public static bool EnterDataSourceLicense()
		{
			Daldevel.RemoteDesktopManager.Kernel.UIService.ShowWarningMessage(MsgResources.LicenseIsExpired);
			return false;
		}
	}
}
