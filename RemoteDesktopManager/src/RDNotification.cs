/*
 * Notification action, level and type enums, plus OSType; levels and types set explicit numbers
 * first and then continue implicitly.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum NotificationAction
	{
		None = 0,
		OpenBuyWebSite = 1
	}

	public enum NotificationInfoLevel
	{
		Information = 0,
		Warning = 1,
		Important = 2,
		Critical = 3,
		/// <summary>
		/// Continues from Critical: Error is 4, ActionRequired 5 and Info 6, distinct from
		/// Information (0).
		/// </summary>
		Error,
		ActionRequired,
		Info,
	}

	public enum NotificationInfoType
	{
		Message = 0,
		Notification = 1,
		Alert = 2,
		Expiration = 3,
		Error = 4, 
		Todo = 5,
		LoadFailed,
		Trial,
		Warning,
		Information,
		BrokenEntry,
		NotificationCenter,
		ExpiredEntry,
	}
	
	public enum OSType
	{
		Windows,
		Mac,
		Linux,
		Unix,
		Unknown
	}
}
