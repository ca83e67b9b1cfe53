using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Scans connections and raises one Error-level notification for each connection flagged as
	/// broken, tagging it with its source destination and formatted name.
	/// </summary>
	public class NotificationBrokenConnectionDescriptor : NotificationInfoDescriptor
	{
		public NotificationBrokenConnectionDescriptor() : base("BrokenConnection")
		{
		}

		/// <summary>
		/// Null entries in the array are skipped, and connections that are not broken add nothing
		/// to the result.
		/// </summary>
		protected override void Process(Connection[] connections, ConnectionDataSourceDestination destination,  List<NotificationInfo> result)
		{
			foreach (var c in connections)
			{
				if (c == null)
					continue;

				NotificationInfo notificationInfo = null;
				if (c.IsBroken)
				{
					notificationInfo = CreateNotificationInfo(MsgResources.ThisEntryIsBroken, NotificationInfoType.BrokenEntry,
						Daldevel.RemoteDesktopManager.NotificationInfoLevel.Error);
				}


				// The null check leaves room for more cases; at present only broken connections
				// get here.
				if (notificationInfo != null)
				{
					notificationInfo.Connection = c;
					notificationInfo.SourceDestination = destination;
					notificationInfo.SourceName = c.GetNameFormatted();
					result.Add(notificationInfo);
				}
			}
		}
	}
}
