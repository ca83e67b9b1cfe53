/*
 * Bundles a user's account, security and profile parts, tied by one ID: the security part's ID is
 * the user's Key, and the constructors that build the parts give account and profile the same user
 * ID. Create<T> builds an entity through its parameterless constructor, then stamps the user type
 * and enables it. The Assign methods copy settings from this user onto a target, writing edited
 * custom-security objects back as XML. GetGroups loads group names from the current UI data source
 * on demand and caches them in Groups, and Clone copies the entity through a JSON round trip.
 */
using System.Reflection;
using System.Linq;
using Daldevel.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	[Obfuscation(Exclude=true)]
    public class UserEntity : ICloneable, ISelectRow
    {
        /// <summary>
        /// Per-user flags for the UI, excluded from XML; the UI property creates one set on first
        /// read and then reuses it.
        /// </summary>
        public class UIMembers
        {
            [System.Xml.Serialization.XmlIgnore]
            public bool Add { get; set; }

            [System.Xml.Serialization.XmlIgnore]
            public bool Delete { get; set; }

            [System.Xml.Serialization.XmlIgnore]
            public bool Edit { get; set; }

            [System.Xml.Serialization.XmlIgnore]
            public bool IsMember { get; set; }

            [System.Xml.Serialization.XmlIgnore]
            public bool IsSubscribed { get; set; }

            [System.Xml.Serialization.XmlIgnore]
            public bool View { get; set; }
        }

        /// <summary>
        /// Set once the avatar lookup for this user was tried without a result, so the user's
        /// e-mail is not sent to the avatar service again; kept in memory only.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        [JsonIgnore]
        public bool DisableUserGravatar { get; set; }

        /// <summary>
        /// Wraps the given parts; userAccount must not be null when either other part is null,
        /// because its ID seeds the part created in its place. UserType is always reset to Users,
        /// whatever the passed security part held, so RoleEntity sets it back to Roles after this
        /// runs.
        /// </summary>
        public UserEntity(UserAccountEntity userAccount, UserSecurityEntity userSecurity, UserProfileEntity userProfile)
		{
			this.UserAccount = userAccount;
			this.UserSecurity = userSecurity ?? new UserSecurityEntity() { ID = userAccount.ID };
			this.UserProfile = userProfile ?? new UserProfileEntity() { UserID = userAccount.ID };
			this.UserSecurity.UserType = (int)Business.UserManagement.LDAPUserType.Users;
		}

        /// <summary>
        /// Builds all three parts: account and security share one new Guid, and the profile points
        /// to it through UserID while also getting a separate Guid of its own.
        /// </summary>
        public UserEntity()
        {
            this.UserAccount = new UserAccountEntity();
            this.UserSecurity = new UserSecurityEntity();
            this.UserProfile = new UserProfileEntity();
        
            this.UserAccount.ID = Guid.NewGuid();
            this.UserSecurity.ID = this.UserAccount.ID; 
            this.UserProfile.UserID = this.UserAccount.ID;
            this.UserProfile.ID = Guid.NewGuid();
        }

        /// <summary>
        /// A new user whose account, security and profile parts carry the given ID (a new one when null).
        /// </summary>
        public UserEntity(Guid? id) : this()
        {
            // Only the shared user ID is replaced; UserProfile.ID keeps the Guid made by this().
            if (id.HasValue)
            {
                this.UserAccount.ID = id.Value;
                this.UserSecurity.ID = id.Value;
                this.UserProfile.UserID = id.Value;
            }
        }

		public static UserEntity Create()
		{
			return UserEntity.Create<UserEntity>((int)Business.UserManagement.LDAPUserType.Users);
		}

		/// <summary>
		/// Copies this user's repository list onto the target user.
		/// </summary>
		public void AssignRepository(UserEntity user)
		{
			user.UserSecurity.SaveRepositories(this.UserSecurity.GetRepositories());
		}

		/// <summary>
		/// Copies group membership and the three deny flags onto the target; the target's other
		/// custom-security flags keep their values.
		/// </summary>
		public void AssignSecurityGroup(UserEntity user)
		{
			//Assign Groups
			CustomSecurity targetSecurity = user.UserSecurity.GetCustomSecurityObject();
			CustomSecurity currentUserSecurity = this.UserSecurity.GetCustomSecurityObject();
			// Assigns the same array instance, so both users share it until one of them replaces
			// Groups.
			user.Groups = this.Groups;

            //Assign Security
			targetSecurity.DenyAdd = currentUserSecurity.DenyAdd;
			targetSecurity.DenyEdit = currentUserSecurity.DenyEdit;
			targetSecurity.DenyDelete = currentUserSecurity.DenyDelete;

			// The edited object is turned back into XML and stored in the target's CustomSecurity
			// string.
			user.UserSecurity.CustomSecurity = targetSecurity.ToXml();
		}

		/// <summary>
		/// Copies names, permissions, access and licence settings, selected custom-security flags,
		/// profile fields and account e-mail from this user onto the target; the target's IDs,
		/// UserType, groups and roles are left as they are.
		/// </summary>
		public void AssignUserInfo(UserEntity user)
		{
			//Set User Info
			if (user.UserSecurity.UserType == (int)Business.UserManagement.LDAPUserType.Roles)
			{
				//Set Account Info
				user.UserAccount.FullName = this.UserAccount.FullName;
			}
			else
			{
				//Set Profile Info
				user.UserProfile.FirstName = this.UserProfile.FirstName;
				user.UserProfile.LastName = this.UserProfile.LastName;
			}

			user.UserSecurity.Name = this.UserSecurity.Name;
			user.UserSecurity.IsAdministrator = this.UserSecurity.IsAdministrator;
			user.UserSecurity.IsEnabled = this.UserSecurity.IsEnabled;

			user.UserSecurity.CanAdd = this.UserSecurity.CanAdd;
			user.UserSecurity.CanDelete = this.UserSecurity.CanDelete;
			user.UserSecurity.CanEdit = this.UserSecurity.CanEdit;
			user.UserSecurity.ServerUserType = this.UserSecurity.ServerUserType;

            user.UserSecurity.LoginEmail = this.UserSecurity.LoginEmail;

            user.UserSecurity.HasAccessRDM = this.UserSecurity.HasAccessRDM;
            user.UserSecurity.HasAccessPVM = this.UserSecurity.HasAccessPVM;
            user.UserSecurity.HasAccessWeb = this.UserSecurity.HasAccessWeb;
            user.UserSecurity.HasAccessWebLogin = this.UserSecurity.HasAccessWebLogin;
            user.UserSecurity.HasAccessLauncher = this.UserSecurity.HasAccessLauncher;
            user.UserSecurity.UserLicenceType = this.UserSecurity.UserLicenceType;

			// Only the flags listed below are copied; any other custom-security setting of the
			// target keeps its value.
			CustomSecurity targetSecurity = user.UserSecurity.GetCustomSecurityObject();
			CustomSecurity sourceSecurity = this.UserSecurity.GetCustomSecurityObject();

            targetSecurity.CanExport = sourceSecurity.CanExport;
            targetSecurity.CanImport = sourceSecurity.CanImport;
            targetSecurity.CanViewGlobalLogs = sourceSecurity.CanViewGlobalLogs;
            targetSecurity.CanViewDetails = sourceSecurity.CanViewDetails;
            targetSecurity.CanViewInformations = sourceSecurity.CanViewInformations;
            targetSecurity.OfflineMode = sourceSecurity.OfflineMode;
            targetSecurity.AllowDragAndDrop = sourceSecurity.AllowDragAndDrop;
            targetSecurity.AllowRevealPassword = sourceSecurity.AllowRevealPassword;
            targetSecurity.IntegratedSecurity = sourceSecurity.IntegratedSecurity;
            targetSecurity.DenyAddInRoot = sourceSecurity.DenyAddInRoot;
            targetSecurity.CanMove = sourceSecurity.CanMove;

			user.UserSecurity.CustomSecurity = targetSecurity.ToXml();

			//Set Profile Info
            user.UserProfile.FirstName = this.UserProfile.FirstName;
            user.UserProfile.LastName = this.UserProfile.LastName;
            user.UserProfile.CompanyName = this.UserProfile.CompanyName;
            user.UserProfile.GravatarEmail = this.UserProfile.GravatarEmail;
            user.UserProfile.Address = this.UserProfile.Address;
            user.UserProfile.State = this.UserProfile.State;
            user.UserProfile.CountryName = this.UserProfile.CountryName;
            user.UserProfile.CountryCode = this.UserProfile.CountryCode;
            user.UserProfile.Phone = this.UserProfile.Phone;
            user.UserProfile.CellPhone = this.UserProfile.CellPhone;
            user.UserProfile.Fax = this.UserProfile.Fax;
            user.UserProfile.Workphone = this.UserProfile.Workphone;
            user.UserProfile.JobTitle = this.UserProfile.JobTitle;
            user.UserProfile.Department = this.UserProfile.Department;
            user.UserProfile.Culture = this.UserProfile.Culture;


			//Set Account Info
			user.UserAccount.Email = this.UserAccount.Email;
			user.UserAccount.UserMustChangePasswordAtNextLogon = this.UserAccount.UserMustChangePasswordAtNextLogon;
            // When the source has two-factor info, the target keeps its own SecurityKey.
            if (this.UserAccount.TwoFactorInfo == null)
            {
                user.UserAccount.SecurityKey = this.UserAccount.SecurityKey;
            }
			user.SendEmailInvite = this.SendEmailInvite;

		}

		/// <summary>
		/// Deep copy through JSON bytes, read back as this.GetType(), so a RoleEntity clones to a
		/// RoleEntity; callers cast the returned object.
		/// </summary>
		public object Clone()
		{
			byte[] jsonBytes = JsonUtils.ToJsonBytes(this);
			return JsonUtils.FromJsonBytes(jsonBytes, this.GetType());
		}

		/// <summary>
		/// Returns a copy of the group names, loading them on first need; editing the returned
		/// array leaves Groups unchanged.
		/// </summary>
		public string[] GetGroups()
		{
            if (ArrayUtils.IsNullOrEmpty(this.Groups))
            {
                // The current data source's groups of this user (its UserSecurity ID).
                var groupInfos = Managers.DataSourceManager.CurrentUIDataSource?.Security?.GetGroupInfos(this.UserSecurity.ID);

                // No data source, no security object or a null answer returns an empty array
                // without caching, so the next call asks again.
                if (groupInfos == null)
                    return new string[0];

                var groups = groupInfos.Select(g => g.Name).ToList();

                // An empty answer is stored as an empty array, which still counts as empty, so
                // later calls query again until a group is found.
                this.Groups = groups.ToArray();
            }

            return (string[])this.Groups.Clone(); ;
		}

        
		/// <summary>
		/// Builds a metadata snapshot: Groups and Roles are the same array instances, not copies,
		/// and UserType is always the Users value, which RoleEntity overrides.
		/// </summary>
		public virtual UserMetaData GetMetaData()
		{
			var reMetaData = new UserMetaData()
			{
				Name = UserSecurity.Name,
				FirsName = UserProfile.FirstName,
				LastName = UserProfile.LastName,
				Description = UserAccount.FullName,
				Email = UserAccount.Email,
				IsAdministrator = UserSecurity.IsAdministrator,
				CanAdd = UserSecurity.CanAdd,
				CanDelete = UserSecurity.CanDelete,
				CanEdit = UserSecurity.CanEdit,
				CustomSecurity = UserSecurity.CustomSecurity,
				IsTemplate = UserAccount.IsTemplate,
				IsEnabled = UserSecurity.IsEnabled,
				ServerUserType = UserSecurity.ServerUserType,
				Groups = this.Groups,
				SecurityKey = this.UserAccount.SecurityKey,
				Roles = this.Roles,
				UserType = ((int)Daldevel.RemoteDesktopManager.Business.UserManagement.LDAPUserType.Users).ToString(),
				HasAccessRDM = this.UserSecurity.HasAccessRDM,
				HasAccessPVM = this.UserSecurity.HasAccessPVM,
				HasAccessWeb = this.UserSecurity.HasAccessWeb,
				HasAccessWebLogin = this.UserSecurity.HasAccessWebLogin,
				HasAccessLauncher = this.UserSecurity.HasAccessLauncher
			};

            return reMetaData;
		}

        /// <summary>
        /// Matches on the UserSecurity ID; a null id never matches.
        /// </summary>
        public bool Select(Guid? id)
        {
            if (!id.HasValue)
                return false;

            return this.UserSecurity.ID == id.Value;
        }

        /// <summary>
        /// True only when Groups holds at least one name.
        /// </summary>
        public bool ShouldSerializeGroupInfos()
        {
            return !ArrayUtils.IsNullOrEmpty(this.Groups);
        }

        /// <summary>
        /// Union of Groups and RoleGroups without duplicates, built anew on each read; for Groups
        /// {A, B} and RoleGroups {B, C} it gives {A, B, C}.
        /// </summary>
        [XmlIgnore]
        public string[] AllGroups
        {
            get
            {
                return ArrayUtils.Concat(this.Groups, this.RoleGroups).Distinct().ToArray();
            }
        }

        public string Display
        {
            get {return this.UserSecurity.Name; }
        }

        /// <summary>
        /// Group-name cache that GetGroups fills; after AssignSecurityGroup it may be shared with
        /// another user.
        /// </summary>
        public string[] Groups { get; set; }

        /// <summary>
        /// The user's ID, the same as <see cref="Key"/>.
        /// </summary>
        [XmlIgnore, JsonIgnore]
        public Guid ID => this.Key;

        /// <summary>
        /// The UserSecurity ID; the constructors that build the parts make it equal to the account
        /// ID and the profile's UserID.
        /// </summary>
        public Guid Key
        {
            get { return this.UserSecurity.ID; }
        }
        /// <summary>
        /// Merged with Groups in AllGroups.
        /// </summary>
        public string[] RoleGroups { get; set; } 
        public string[] Roles { get; set; }

        /// <summary>
        /// Needs a public parameterless constructor for Activator.CreateInstance. The type is set
        /// after construction, so it wins over any value the constructor wrote, and the entity
        /// starts enabled.
        /// </summary>
        protected static T Create<T>(int userType) where T : UserEntity
        {
            T entity = Activator.CreateInstance(typeof(T)) as T;
            entity.UserSecurity.UserType = userType;
            entity.UserSecurity.IsEnabled = true;
            return entity;
        }

        /// <summary>
        /// Copied to the target by AssignUserInfo.
        /// </summary>
        public bool SendEmailInvite { get; set; }

        [JsonIgnore]
        public UIMembers UI
        {
            // Created on first read; later reads return that same instance.
            get { return this.ui ?? (this.ui = new UIMembers()); }
        }

        private UIMembers ui;

		[XmlElement]
		public UserAccountEntity UserAccount { get; set; }

		[XmlElement]
		public UserProfileEntity UserProfile { get; set; }

		[XmlElement]
		public UserSecurityEntity UserSecurity { get; set; }

		/// <summary>
		/// The image lists show for the user.
		/// </summary>
		[XmlIgnore, JsonIgnore]
		public Daldevel.Drawing.Image SmallImage => Managers.ImageResources.GetSvgSmallImage(Managers.SvgNames.User);
	}
}
