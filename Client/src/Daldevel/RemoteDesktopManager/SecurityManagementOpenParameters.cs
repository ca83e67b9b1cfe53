using System;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What the user and security management window opens on: the tab (Mode), the tabs it offers (AvailableModes,
	/// null for every supported one), and the license or business unit to show.
	/// </summary>
	public class SecurityManagementOpenParameters
	{
		public SecurityManagementOpenParameters(SecurityManagementOpenMode mode)
		{
			Mode = mode;
		}

		public SecurityManagementOpenMode Mode { get; set; }

		public SecurityManagementOpenMode[] AvailableModes { get; set; }

		public string LicenseID { get; set; }

		public Guid? BusinessUnitID { get; set; }
	}
}
