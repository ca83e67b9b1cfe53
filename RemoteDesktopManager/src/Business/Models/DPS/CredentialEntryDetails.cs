/*
 * Holds one entry's credential values (user name, domain, password and master subtype) with the
 * CanExecute and CanViewPassword permission flags, as plain settable properties.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.Models.DPS
{
	public class CredentialEntryDetails
	{
		public bool CanExecute
		{
			get;
			set;
		}

		public bool CanViewPassword
		{
			get;
			set;
		}

		public string Domain
		{
			get;
			set;
		}

		public string MasterSubType
		{
			get;
			set;
		}

		public string Password
		{
			get;
			set;
		}

		public string UserName
		{
			get;
			set;
		}
	}
}
