/*
 * Flattens a UserEntity into a single row of user-list fields, and maps such a row back into a new
 * UserEntity. Create reads from the entity's UserAccount, UserSecurity and UserProfile parts.
 * ToEntity writes a subset of the row's fields into the parts of a fresh UserEntity.Create()
 * result.
 */
using System;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace Daldevel.RemoteDesktopManager.Business.Models
{
	[AngularModelGenerator(Includes = new int[]
	{
		0
	})]
	public class UserListItem
	{
		public ServerUserType AuthenticationType
		{
			get;
			set;
		}

		public string Email
		{
			get;
			set;
		}

		public string GravatarEmail
		{
			get;
			set;
		}

		public string FullName
		{
			get;
			set;
		}

		public string IconUrl
		{
			get;
			set;
		}

		public Guid ID
		{
			get;
			set;
		}

		public bool IsAdministrator
		{
			get;
			set;
		}

		public bool IsEnabled
		{
			get;
			set;
		}

		public DateTime? LastLogindate
		{
			get;
			set;
		}

		public string Name
		{
			get;
			set;
		}

		public bool Reset2fa
		{
			get;
			set;
		}

		public string UserTypeString
		{
			get;
			set;
		}

		// An explicit iconUrl wins over the profile's Gravatar URL, so passing null, the default,
		// falls back to user.UserProfile.GravatarUrl. GravatarEmail is not set by this method.
		public static UserListItem Create(UserEntity user, string iconUrl = null)
		{
			UserListItem userListItem2 = new UserListItem();
			userListItem2.ID = user.Key;
			userListItem2.Name = user.Display;
			userListItem2.FullName = user.UserAccount.FullName;
			userListItem2.IsAdministrator = user.UserSecurity.IsAdministrator;
			userListItem2.IsEnabled = user.UserSecurity.IsEnabled;
			UserListItem userListItem3 = userListItem2;
			userListItem3.IconUrl = ((iconUrl != null) ? iconUrl : user.UserProfile.GravatarUrl);
			userListItem2.AuthenticationType = user.UserSecurity.ServerUserType;
			userListItem2.LastLogindate = user.UserAccount.LastLoginDate;
			userListItem2.Reset2fa = user.UserAccount.ResetTwoFactor;
			userListItem2.UserTypeString = user.UserSecurity.UserTypeString;
			userListItem2.Email = user.UserAccount.Email;
			return userListItem2;
		}

		/// <summary>The user entity this row stands for, with the fields the row holds.</summary>
		public UserEntity ToEntity()
		{
			UserEntity user = UserEntity.Create();
			// ID goes to UserSecurity.ID, while Create read it from user.Key. IconUrl,
			// GravatarEmail and UserTypeString are not copied back, so a round trip through Create
			// and ToEntity drops them.
			user.UserSecurity.ID = ID;
			user.UserSecurity.Name = Name;
			user.UserSecurity.IsAdministrator = IsAdministrator;
			user.UserSecurity.IsEnabled = IsEnabled;
			user.UserSecurity.ServerUserType = AuthenticationType;
			user.UserAccount.FullName = FullName;
			user.UserAccount.Email = Email;
			user.UserAccount.LastLoginDate = LastLogindate;
			user.UserAccount.ResetTwoFactor = Reset2fa;
			return user;
		}
	}
}
