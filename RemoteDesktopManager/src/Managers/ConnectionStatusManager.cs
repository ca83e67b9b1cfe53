/*
 * Holds a fixed catalogue of connection statuses and log statuses, built once in the static
 * constructor, and answers questions about a connection from its stored status ID. Lookups scan
 * the catalogue for an ID equal to the given one ignoring case, and return null when none matches.
 * The public helpers turn that null, a null connection or a null or empty status into a neutral
 * answer such as Default, an empty string or false. Expiration, warranty, software renewal and
 * passport checks read flags on the connection's MetaInformation and DataEntry instead, and a few
 * combine the status with those flags.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
	public static class ConnectionStatusManager
	{

		#region Members

		/// <summary>
		/// Status IDs as stored on a connection. They are compared ignoring case, so a stored value
		/// may differ in letter case from these constants and still match.
		/// </summary>
		public const string ConnectionStatusDefaultID = "{B299F468-BC24-43cb-9417-4FEDFC813E7C}";
		public const string ConnectionStatusDisabledID = "{380B6ED9-94F9-4e1e-B4F6-72714B9D44CD}";
		public const string ConnectionStatusExpiredID = "{7B926104-9C7E-4c91-BDAC-DFCCC36B8D70}";
		public const string ConnectionStatusLockedID = "{DE4018E0-38E4-416b-AB4E-DEA6B754C711}";
		public const string ConnectionStatusWarningID = "{123A44CB-7EDC-4ecb-926B-031793668148}";
		public const string LogStatusDefaultID = "{3B6C0824-BB78-4d01-A2C0-00549E9D034A}";
		public const string LogStatusStarredID = "{F913F5B7-4022-4802-A726-A9798EE6F8DD}";
		public const string LogStatusToBillID = "{86A84E83-8B66-4688-BA06-AC079185AEBE}";
		public const string LogStatusPaidID = "{810D29EC-97BE-45bf-8252-88B8C5DC9B27}";
		public const string LogStatusToVerifyID = "{45B108AD-30D5-4516-A3CC-914D5FC148D4}";
		public const string LogStatusNoChargeID = "{57228922-D7C5-44b4-9975-53FAA747D3E2}";

		/// <summary>
		/// Kept apart from the list so the image getters can fall back to it when a status is
		/// missing or unknown.
		/// </summary>
		private static readonly ConnectionStatusDescriptor defaultConnectionStatus;
		private static readonly List<ConnectionStatusDescriptor> connectionStatusDecriptors;
		private static readonly List<LogStatusDescriptor> logStatusDecriptors;

		#endregion


		static ConnectionStatusManager()
		{
			connectionStatusDecriptors = new List<ConnectionStatusDescriptor>();

			// The order of these additions is the order callers get from the log properties below.
			logStatusDecriptors = new List<LogStatusDescriptor>();
			logStatusDecriptors.Add(new LogStatusDescriptor(LogStatusDefaultID, BusinessResources.ConnectionStatusBehaviorLog_Default));
			logStatusDecriptors.Add(new LogStatusDescriptor(LogStatusToBillID, BusinessResources.ConnectionStatusBehaviorLog_ToBill));
			logStatusDecriptors.Add(new LogStatusDescriptor(LogStatusPaidID, BusinessResources.ConnectionStatusBehaviorLog_Paid));
			logStatusDecriptors.Add(new LogStatusDescriptor(LogStatusToVerifyID, BusinessResources.ConnectionStatusBehaviorLog_ToVerify));
			logStatusDecriptors.Add(new LogStatusDescriptor(LogStatusNoChargeID, BusinessResources.ConnectionStatusBehaviorLog_NoCharge));
			logStatusDecriptors.Add(new LogStatusDescriptor(LogStatusStarredID, BusinessResources.ConnectionStatusBehaviorLog_Starred));

			// Must not change behavior and id
			defaultConnectionStatus = new ConnectionStatusDescriptor(ConnectionStatusDefaultID, BusinessResources.ConnectionStatusBehavior_Default, ConnectionStatusBehavior.Default, null, ImageResources.StatusDefaultSmall, ImageResources.StatusDefaultLarge, StatusResources.ConnectionStatusBehavior_Default);
			// The default entry is the only one with a null DefaultMessage.
			// GetConnectionStatusDefaultMessage never returns that null, because it returns an
			// empty string for the default ID before looking anything up.
			connectionStatusDecriptors.Add(defaultConnectionStatus);
			connectionStatusDecriptors.Add(new ConnectionStatusDescriptor(ConnectionStatusLockedID, BusinessResources.ConnectionStatusBehavior_Locked, ConnectionStatusBehavior.Locked, MsgResources.ThisEntryIsLockedAndCantBeOpened, ImageResources.StatusLockedSmall, ImageResources.StatusLockedLarge, StatusResources.ConnectionStatusBehavior_Locked));
			connectionStatusDecriptors.Add(new ConnectionStatusDescriptor(ConnectionStatusDisabledID, BusinessResources.ConnectionStatusBehavior_Disabled, ConnectionStatusBehavior.Disabled, MsgResources.ThisEntryIsDsabledAndCantBeOpened, ImageResources.StatusDisabledSmall, ImageResources.StatusDisabledLarge, StatusResources.ConnectionStatusBehavior_Disabled));
			connectionStatusDecriptors.Add(new ConnectionStatusDescriptor(ConnectionStatusWarningID, BusinessResources.ConnectionStatusBehavior_Warning, ConnectionStatusBehavior.Warning, MsgResources.ThisEntryHasAWarningMessage, ImageResources.StatusWarningSmall, ImageResources.StatusWarningLarge, StatusResources.ConnectionStatusBehavior_Warning));
			connectionStatusDecriptors.Add(new ConnectionStatusDescriptor(ConnectionStatusExpiredID, BusinessResources.ConnectionStatusBehavior_Expired, ConnectionStatusBehavior.Expired, MsgResources.ThisEntryIsExpired, ImageResources.StatusExpiredSmall, ImageResources.StatusExpiredLarge, StatusResources.ConnectionStatusBehavior_Expired));
		}

		#region Properties

		/// <summary>
		/// Each call copies the list into a new array, so callers can't change the catalogue
		/// through it, and each lookup below pays for one copy.
		/// </summary>
		public static ConnectionStatusDescriptor[] ConnectionStatusDecriptors
		{
			get { return connectionStatusDecriptors.ToArray(); }
		}

		/// <summary>
		/// Returns the same entries as ConnectionStatusDecriptors, also as a fresh copy.
		/// </summary>
		public static ConnectionStatusDescriptor[] DefaultConnectionStatusDecriptors
		{
			get { return connectionStatusDecriptors.ToArray(); }
		}

		/// <summary>
		/// Returns the same entries as LogStatusDecriptors, also as a fresh copy.
		/// </summary>
		public static LogStatusDescriptor[] DefaultLogStatusDecriptors
		{
			get { return logStatusDecriptors.ToArray(); }
		}

		public static LogStatusDescriptor[] LogStatusDecriptors
		{
			get { return logStatusDecriptors.ToArray(); }
		}
		#endregion

		/// <summary>
		/// Linear scan comparing both IDs upper-cased, so a lower-case form of
		/// ConnectionStatusLockedID finds the Locked descriptor. The status must not be null, since
		/// ToUpper is called on it, and the callers below check for that first. Returns null when
		/// nothing matches, an empty string included.
		/// </summary>
		public static ConnectionStatusDescriptor FindConnectionStatusDescriptor(string status)
		{
			foreach (ConnectionStatusDescriptor item in ConnectionStatusDecriptors)
			{
				if (item.ID.ToUpper() == status.ToUpper())
					return item;
			}

			return null;
		}

		/// <summary>
		/// Same case-insensitive scan over the log statuses, with the same non-null precondition
		/// and the same null result when nothing matches.
		/// </summary>
		public static LogStatusDescriptor FindLogStatusDescriptor(string status)
		{
			foreach (LogStatusDescriptor item in LogStatusDecriptors)
			{
				if (item.ID.ToUpper() == status.ToUpper())
					return item;
			}

			return null;
		}

		public static ConnectionStatusBehavior GetConnectionStatusBehavior(Connection connection)
		{
			if (connection == null)
				return ConnectionStatusBehavior.Default;

			// IsDefault also treats a null or empty status as default, which keeps a null out of
			// FindConnectionStatusDescriptor.
			if (IsDefault(connection.Status))
				return ConnectionStatusBehavior.Default;

			ConnectionStatusDescriptor statusDescriptor = FindConnectionStatusDescriptor(connection.Status);

			// An ID that is not in the catalogue counts as Default.
			if(statusDescriptor == null)
				return ConnectionStatusBehavior.Default;

			return statusDescriptor.Behavior;
		}

		/// <summary>
		/// Returns empty for the default, a null, an empty or an unknown status; otherwise returns
		/// the descriptor's message text.
		/// </summary>
		public static string GetConnectionStatusDefaultMessage(string status)
		{
			if (IsDefault(status))
				return string.Empty;

			ConnectionStatusDescriptor descriptor = FindConnectionStatusDescriptor(status);
			if (descriptor == null)
				return string.Empty;

			return descriptor.DefaultMessage;
		}

		/// <summary>
		/// Unlike the text getters, a status equal to the default ID is looked up and yields the
		/// default image even when defaultEmpty is true. Only a null connection, a null status or
		/// an unmatched ID (an empty string included) leads to null when defaultEmpty is true, or
		/// to the default image otherwise.
		/// </summary>
		public static Core.Graphics.IImage GetConnectionStatusLargeImage(Connection connection, bool defaultEmpty = false)
		{
			ConnectionStatusDescriptor desciptor = null;
			if (connection != null && connection.Status != null)
				desciptor = FindConnectionStatusDescriptor(connection.Status);

			if (desciptor == null)
			{
				if (defaultEmpty)
					return null;
				else
					desciptor = defaultConnectionStatus;
			}

			return ToPlatformImage(desciptor.LargeImage);
		}

		/// <summary>
		/// Makes the same choice as GetConnectionStatusLargeImage and returns the small image
		/// instead.
		/// </summary>
		public static Core.Graphics.IImage GetConnectionStatusSmallImage(Connection connection, bool defaultEmpty = false)
		{
			ConnectionStatusDescriptor desciptor = null;
			if (connection != null && connection.Status != null)
				desciptor = FindConnectionStatusDescriptor(connection.Status);

			if (desciptor == null)
			{
				if (defaultEmpty)
					return null;
				else
					desciptor = defaultConnectionStatus;
			}

			return ToPlatformImage(desciptor.SmallImage);
		}

		/// <summary>
		/// The front end's image for a status image: the platform image it wraps, or the one of the same name.
		/// </summary>
		private static Core.Graphics.IImage ToPlatformImage(Daldevel.Drawing.Image image)
		{
			return image == null ? null : image.Source ?? Core.Graphics.Image.ImageNamed(image.Name);
		}

		/// <summary>
		/// Returns empty text for the default, a null, an empty or an unknown status; otherwise
		/// returns the status's display name.
		/// </summary>
		public static string GetConnectionStatusText(string status)
		{
			if (IsDefault(status))
				return string.Empty;

			ConnectionStatusDescriptor descriptor = FindConnectionStatusDescriptor(status);
			if (descriptor == null)
				return string.Empty;

			return descriptor.Name;
		}

		public static string GetLogStatusText(string status)
		{
			// This default check compares exactly. A default ID in other letter case passes it,
			// and FindLogStatusDescriptor, which ignores case, then returns the default entry's
			// name.
			if (string.IsNullOrEmpty(status) || status == LogStatusDefaultID)
				return string.Empty;

			LogStatusDescriptor descriptor = FindLogStatusDescriptor(status);
			if (descriptor == null)
				return string.Empty;

			return descriptor.Name;
		}
		
		/// <summary>
		/// Null and empty count as default, so a connection with no status behaves like one set to
		/// the default ID.
		/// </summary>
		public static bool IsDefault(string status)
		{
			if (!string.IsNullOrEmpty(status))
				return status.ToUpper() == ConnectionStatusDefaultID.ToUpper();

			return true;
		}

		/// <summary>
		/// A missing connection also counts as default.
		/// </summary>
		public static bool IsDefault(Connection connection)
		{
			if (connection == null)
				return true;

			return IsDefault(connection.Status);
		}

		/// <summary>
		/// Whether the entry waits for an approval, so that its status can't be picked (never for
		/// administrators and vault owners). None of this version's statuses stands for a pending
		/// approval, so no entry waits for one.
		/// </summary>
		public static bool IsPendingApproval(Connection connection, bool isAdministrator)
		{
			return false;
		}

		public static bool IsDisabled(Connection connection)
		{
			// Checks for null and empty before the lookup, which would throw on a null status.
			if (connection == null || string.IsNullOrEmpty(connection.Status))
				return false;

			ConnectionStatusDescriptor descriptor = FindConnectionStatusDescriptor(connection.Status);
			if (descriptor == null)
				return false;

			return descriptor.Behavior == ConnectionStatusBehavior.Disabled;
		}

		public static bool IsExpired(Connection connection)
		{
			if (connection == null || string.IsNullOrEmpty(connection.Status))
				return false;

			// The metadata flag is read before the status, so it makes the entry count as expired
			// whatever its status, as long as that status is not null or empty. With no status,
			// the method returns false even when the flag is set.
			if (connection.MetaInformation.IsExpired)
				return true;

			ConnectionStatusDescriptor descriptor = FindConnectionStatusDescriptor(connection.Status);
			if (descriptor == null)
				return false;

			return descriptor.Behavior == ConnectionStatusBehavior.Expired;
		}
		
		public static bool IsExpiredOrExpiringConnection(Connection connection)
		{
			if (connection == null)
				return false;

			// Covers both the Expired status and the metadata flag through IsExpired; otherwise
			// falls back to the metadata's expiring flag.
			if (IsExpired(connection))
				return true;

			return connection.MetaInformation.IsExpiring;
		}

		/// <summary>
		/// Warranty flags come from MetaInformation, while the software renewal and passport flags
		/// below come from DataEntry.
		/// </summary>
		public static bool IsExpiredOrExpiringWarranty(Connection connection)
		{
			if (connection == null)
				return false;

			if (IsExpiredWarranty(connection))
				return true;

			return connection.MetaInformation.IsExpiringWarranty;
		}

		public static bool IsExpiredOrExpiringSoftwareRenewal(Connection connection)
		{
			if (connection == null)
				return false;

			if (IsExpiredSoftwareRenewal(connection))
				return true;

			return connection.DataEntry.IsExpiringSoftwareRenewal;
		}

		public static bool IsExpiredOrExpiringPassport(Connection connection)
		{
			if (connection == null)
				return false;

			if (IsExpiredPassport(connection))
				return true;

			return connection.DataEntry.IsExpiringPassport;
		}

		public static bool IsExpiredWarranty(Connection connection)
		{
			if (connection == null)
				return false;

			return connection.MetaInformation.IsExpiredWarranty;
		}

		public static bool IsExpiredSoftwareRenewal(Connection connection)
		{
			if (connection == null)
				return false;

			return connection.DataEntry.IsExpiredSoftwareRenewal;
		}

		/// <summary>
		/// Unlike the neighbouring checks there is no null guard here or in IsExpiringAny, so the
		/// connection must not be null.
		/// </summary>
		public static bool IsExpiredAny(Connection connection) => connection.IsExpiredAny;

		public static bool IsExpiringAny(Connection connection) => connection.IsExpiringAny;

		public static bool IsExpiredPassport(Connection connection)
		{
			if (connection == null)
				return false;

			return connection.DataEntry.IsExpiredPassport;
		}

		/// <summary>
		/// -1 stands for no connection.
		/// </summary>
		public static int GetExpirationDays(Connection connection)
		{
			if (connection == null)
				return -1;

			return GetExpirationDays(connection.MetaInformation.Expiration);
		}

		public static int GetExpirationDays(DateTime? expiration)
		{
			if (expiration == null)
				return -1;

			// Measured against local time, and the cast truncates toward zero. 36 hours ahead
			// gives 1, 12 hours past gives 0, and 30 hours past gives -1, the same value returned
			// for a missing date.
			return (int)(expiration.Value - DateTime.Now).TotalDays;
		}

		public static bool IsExpiring(Connection connection)
		{
			if (connection == null)
				return false;

			return connection.MetaInformation.IsExpiring;
		}

		public static bool IsExpiringWarranty(Connection connection)
		{
			if (connection == null)
				return false;

			return connection.MetaInformation.IsExpiringWarranty;
		}

		public static bool IsExpiringSoftwareRenewal(Connection connection)
		{
			if (connection == null)
				return false;

			return connection.DataEntry.IsExpiringSoftwareRenewal;
		}

		public static bool IsExpiringPassport(Connection connection)
		{
			if (connection == null)
				return false;

			return connection.DataEntry.IsExpiringPassport;
		}

		/// <summary>
		/// Locked applies to everyone here. The overload below exempts administrators and the user
		/// who set the lock.
		/// </summary>
		public static bool IsLocked(Connection connection)
		{
			if (connection == null || string.IsNullOrEmpty(connection.Status))
				return false;

			ConnectionStatusDescriptor descriptor = FindConnectionStatusDescriptor(connection.Status);
			if (descriptor == null)
				return false;

			return descriptor.Behavior == ConnectionStatusBehavior.Locked;
		}

		public static bool IsLocked(Connection connection, string userName, bool isAdministrator)
		{
			// Administrators are never treated as locked out.
			if (isAdministrator)
				return false;

			if (connection == null || string.IsNullOrEmpty(connection.Status))
				return false;

			ConnectionStatusDescriptor descriptor = FindConnectionStatusDescriptor(connection.Status);
			if (descriptor == null)
				return false;

			if (descriptor.Behavior == ConnectionStatusBehavior.Locked)
				return connection.StatusLockedBy != userName;

			return false;
		}

		/// <summary>
		/// Follows the same pattern as IsDisabled, matching the Warning behavior. A null, empty or
		/// unknown status is not a warning.
		/// </summary>
		public static bool IsWarning(Connection connection)
		{
			if (connection == null || string.IsNullOrEmpty(connection.Status))
				return false;

			ConnectionStatusDescriptor descriptor = FindConnectionStatusDescriptor(connection.Status);
			if (descriptor == null)
				return false;

			return descriptor.Behavior == ConnectionStatusBehavior.Warning;
		}
	}
}
