using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes a role to Cocoa bindings: a role is a user entity, so its security and profile parts are the user
	/// model's.
	/// </summary>
	public class RoleEntityModel : UserEntityModel
	{
		public RoleEntityModel(RoleEntity roleEntity) : base(roleEntity)
		{
		}

		public RoleEntity RoleEntity => (RoleEntity)this.UserEntity;
	}
}
