using System;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// One user's rights on one security group, as the group's assignment dialogs list and save them: View is the
	/// user's membership (its UserGroupInfo link), Add, Edit and Delete what its custom security does not deny there.
	/// </summary>
	public class SecurityGroupAssignment
	{
		/// <summary>
		/// The user's ID.
		/// </summary>
		public Guid ID { get; set; }

		public string Name { get; set; }

		public bool IsAdministrator { get; set; }

		public bool View { get; set; }

		public bool Add { get; set; }

		public bool Edit { get; set; }

		public bool Delete { get; set; }

		public Image Image => ImageResources.RibbonUsersSmall;
	}
}
