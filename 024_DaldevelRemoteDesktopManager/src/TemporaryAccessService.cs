using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;


namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Exposes temporary-access checks as a service by forwarding each call unchanged to the static
	/// TemporaryAccessManager; it holds no state of its own.
	/// </summary>
	public class TemporaryAccessService : ITemporaryAccessService
	{
		public TemporaryAccessService ()
		{
		}


		public string ServiceName
		{
			get
			{
				// Returned as a fixed string, so renaming the interface does not change this name.
				return "Daldevel.RemoteDesktopManager.Services.ITemporaryAccessService";
			}
		}
		public bool IsSupported
		{
			get
			{
				return TemporaryAccessManager.IsSupported();
			}
		}

		public bool CheckForAccessApproved (Guid connectionID, AccessRequestAction action)
		{
			return TemporaryAccessManager.CheckForAccessApproved (connectionID, action);
		}

		public bool IsTemporaryAccessAllowed (Connection connection)
		{
			return TemporaryAccessManager.IsTemporaryAccessAllowed (connection);
		}

		/// <summary>
		/// With refreshCache true, the manager is asked to refresh its cache; pass false to reuse
		/// cached results.
		/// </summary>
		public AccessRequestEntity[] GetActiveAccessRequests (Guid connectionID, Guid? userID, bool refreshCache = true)
		{
			return TemporaryAccessManager.GetActiveAccessRequests (connectionID, userID, refreshCache);
		}

		public CanExecuteResult ValidateTemporaryAccess (Connection connection, AccessRequestAction action)
		{
			return TemporaryAccessManager.ValidateTemporaryAccess (connection, action);
		}
	}
}
