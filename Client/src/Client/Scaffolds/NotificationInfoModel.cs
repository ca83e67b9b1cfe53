using Daldevel.RemoteDesktopManager.Business;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// A notification as the notification lists bind it: the row model wraps the notification it shows.
	/// </summary>
	public class NotificationInfoModel : NSObject
	{
		public NotificationInfoModel(NotificationInfo notificationInfo)
		{
			NotificationInfo = notificationInfo;
		}

		/// <summary>The engine is the vault the notification was raised in; the row models that need it keep it.</summary>
		public NotificationInfoModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, NotificationInfo notificationInfo) : this(notificationInfo)
		{
		}

		public NotificationInfo NotificationInfo { get; }
	}
}
