using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Forms
{
	/// <summary>
	/// Asked, while the data source's subscription is expired, whether an entry type may still be added. No licence
	/// key exists here (RegistrationManager refuses), so no type passes: the user is told the subscription is expired
	/// and the answer is false.
	/// </summary>
	public static class ExpiredDataSourceConnectionTypeForm
	{
		public static bool Show()
		{
			Kernel.UIService.ShowWarningMessage(MsgResources.TheSubscriptionIsExpired);
			return false;
		}
	}
}
