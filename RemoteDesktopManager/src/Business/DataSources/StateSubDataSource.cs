using System;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	/// <summary>
	/// Default back end for check-out, edit locks and running state; each call reports failure or
	/// returns nothing until overridden.
	/// </summary>
	public class StateSubDataSource : SubDataSource
	{
		#region Members

		//IMPORTANT. This property must return true whenever we handle the master state. Otherwise it won't work for our version (esp Check-in/Checkout as well as Message)
		public virtual bool IsSupported => false;

		/// <summary>
		/// True by default, unlike every other flag here, so a back end must override it to refuse
		/// check-in overrides.
		/// </summary>
		public virtual bool IsSupportedCheckInOverride => true;

		public virtual bool IsSupportedMarkAsClosedRunnings => false;

		#endregion

		#region Methods

		public virtual bool CheckIn(Guid connectionID)
		{
			//Always override in sub Class

			return false;
		}

		public virtual bool CheckOut(Connection connection, string comment, DateTime? expirationDate)
		{
			//Always override in sub Class

			return false;
		}

		public virtual bool DeleteAllStatesFromConnection(Guid connectionID)
		{
			//Always override in sub Class

			return false;
		}

		/// <summary>
		/// Returns null, not an empty array, so callers must tell "unsupported" apart from "no
		/// states".
		/// </summary>
		public virtual ConnectionStateInformation[] GetAllConnectionStates()
		{
			//Always override in sub Class

			return null;
		}

		//Get the current check out state
		public virtual ConnectionStateInformationDetail GetCheckOut(string connectionID, bool canRetry = true)
		{
			//Always override in sub Class

			return null;
		}

		public virtual ConnectionStateInformationDetail GetLockEdit(string connectionID)
		{
			//Always override in sub Class

			return null;
		}

		/// <summary>
		/// Unlike the other getters, this returns an empty array instead of null when not
		/// overridden.
		/// </summary>
		public virtual string[] GetRunningConnections()
		{
			//Always override in sub Class

			return Array.Empty<string>();
		}

		public virtual bool LockEdit(Connection connection)
		{
			//Always override in sub Class

			return false;
		}

		public virtual bool MarkAsClosed(Guid connectionID)
		{
			//Always override in sub Class

			return false;
		}

		public virtual bool MarkAsClosedRunnings(Guid connectionID)
		{
			//Always override in sub Class

			return false;
		}

		public virtual void MarkAsRunnning(Guid connectionID)
		{
			//Always override in sub Class
		}

		public virtual bool ReleaseLockEdit(Guid connectionID)
		{
			//Always override in sub Class

			return false;
		}

		#endregion
	}
}
