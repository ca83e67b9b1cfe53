using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Foundation;

namespace Client.Scaffolds
{
	/// <summary>
	/// Exposes a UserEntity to Cocoa bindings: its security and profile parts through their own
	/// models (created once, over the same records), so edits made here show up in the entity.
	/// </summary>
	public class UserEntityModel : NSObject
	{
		public UserEntityModel(IntPtr handle) : base(handle)
		{
			this.Init(UserEntity.Create());
		}

		public UserEntityModel(UserEntity userEntity)
		{
			this.Init(userEntity);
		}

		private void Init(UserEntity userEntity)
		{
			this.UserEntity = userEntity;
			this.UserSecurity = new UserSecurityEntityModel(userEntity.UserSecurity);
			this.UserProfile = new UserProfileEntityModel(userEntity.UserProfile);
		}

		public UserEntity UserEntity { get; private set; }

		public Daldevel.RemoteDesktopManager.Business.Entities.UserAccountEntity UserAccount => this.UserEntity.UserAccount;

		[Export("userSecurity")]
		public UserSecurityEntityModel UserSecurity { get; private set; }

		[Export("userProfile")]
		public UserProfileEntityModel UserProfile { get; private set; }

		[Export("display")]
		public string Display => this.UserEntity.Display;
	}
}
