using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;


namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Exposes temporary-access checks as a service by forwarding each call to the static
	/// TemporaryAccessManager (an action as the right of the same name); it holds no state of its own.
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
			// This version checks the right of the action's name (Edit, Delete, View, ...); an action
			// with no such right is not approved.
			return Enum.TryParse (action.ToString (), out SecurityRoleRight right) && TemporaryAccessManager.CheckForAccessApproved (connectionID, right);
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
			if (!Enum.TryParse (action.ToString (), out SecurityRoleRight right))
			{
				return CanExecuteResult.NotAllowed;
			}

			return TemporaryAccessManager.ValidateTemporaryAccess (connection, right) switch
			{
				TemporaryAccessResult.Approved => CanExecuteResult.Ok,
				TemporaryAccessResult.RequestPending => CanExecuteResult.RequestPending,
				_ => CanExecuteResult.NotAllowed
			};
		}
	}
}
