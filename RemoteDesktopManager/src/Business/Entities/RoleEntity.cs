/*
 * A role is a UserEntity whose security UserType is the Roles value and whose RoleType starts as
 * Custom. Each constructor runs the base one first and then overrides its Users type. Create also
 * enables the role and passes it an empty repository list. Metadata and ToString present the role
 * by its full name and security name.
 */
using System.Reflection;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	[Obfuscation(Exclude = true)]
	public class RoleEntity : UserEntity
	{
		public RoleEntity(UserAccountEntity userAccount, UserSecurityEntity userSecurity, UserProfileEntity userProfile)
			: base(userAccount, userSecurity, userProfile)
		{
			// Must follow the base constructor, which has just set UserType to Users.
			UserSecurity.UserType = (int)Business.UserManagement.LDAPUserType.Roles;
            RoleType = RoleType.Custom;
		}

        public RoleEntity()
            : base()
        {
            UserSecurity.UserType = (int)Business.UserManagement.LDAPUserType.Roles;
            RoleType = RoleType.Custom;
        }
		
		public static new RoleEntity Create()
		{
			var entity = UserEntity.Create<RoleEntity>((int)Business.UserManagement.LDAPUserType.Roles);
            entity.UserSecurity.SaveRepositories(new Repository[0]);
            return entity;
		}

        public override UserMetaData GetMetaData()
        {
            var reMetaData = base.GetMetaData();
            reMetaData.Description = this.UserAccount.FullName;
            // Replaces the Users type string written by the base method.
            reMetaData.UserType = ((int)UserManagement.LDAPUserType.Roles).ToString();
            return reMetaData;
        }

		public bool IsFromActiveDirectory { get; set; }

		public override string ToString()
		{
			return UserSecurity.Name;
		}

        public RoleType RoleType { get; set; }
	}
}
