/*
 * Pairs an array of user entities with a SaveUserElement value.
 */
namespace Daldevel.RemoteDesktopManager.Business.Models
{
	public class UserSaveModel
	{
		public UserSaveModel()
		{

		}

		public Entities.UserEntity[] UserEntity { get; set; }
		public SaveUserElement SavedElement { get; set; }
	}
}
