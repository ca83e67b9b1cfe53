/*
 * Pairs an array of role entities with a SaveRoleElement value.
 */
namespace Daldevel.RemoteDesktopManager.Business.Models
{
	public class RoleSaveModel
	{
		public RoleSaveModel()
		{

		}

		public Entities.RoleEntity[] Roles { get; set; }
		public SaveRoleElement SavedElement { get; set; }
	}
}
