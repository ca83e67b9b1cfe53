/*
 * Holds a user entity with a name and role names, all settable and unvalidated.
 */
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	public class UserNeedingPermission
	{
		public UserEntity Entity { get; set; }
		public string Name { get; set; }
		public string[] Roles { get; set; }
	}
}
