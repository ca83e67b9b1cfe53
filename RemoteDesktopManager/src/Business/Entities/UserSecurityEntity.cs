using Daldevel.Utils;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Defines security information for a user regarding Remote Desktop Manager.
    /// </summary>
    public class UserSecurityEntity
    {
        private Guid? linkedAccountIDRaw;

        /// <summary>The serials of the licences assigned to the user, ';'-separated as the row stores them.</summary>
        public string Assigned { get; set; }

        /// <summary>The account this one is linked with: the one it links to, or the one linking to it.</summary>
        public Guid? LinkedAccountID { get; set; }

        /// <summary>True when another account links to this one (this one links to none).</summary>
        [XmlIgnore]
        public bool IsPrimaryLinkedAccountID => LinkedAccountID.HasValue && !linkedAccountIDRaw.HasValue;

        /// <summary>True when the row the user was read from carried the linked-account columns.</summary>
        [XmlIgnore]
        public bool LinkedAccountIDWasReadFromTheDataSource { get; private set; }

        public bool HasUserVaultAccess { get; set; } = true;

        /// <summary>The user's tags (system tags set by the server).</summary>
        public UserTags Tags { get; set; }

        public bool HasAccessScripting { get; set; } = true;

        public bool HasAccessCli { get; set; } = true;

        /// <summary>The domain of the user's account.</summary>
        public string DomainName { get; set; }

        public UserSerial[] GetSerials()
        {
            if (string.IsNullOrEmpty(Assigned))
                return Array.Empty<UserSerial>();
            return Assigned.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Select(s => new UserSerial(s)).ToArray();
        }

        /// <summary>Stores the serials (none for null), protected with the user's ID when asked.</summary>
        public void SaveSerials(UserSerial[] serials, bool protect)
        {
            var value = serials == null ? string.Empty : string.Join(";", serials.Where(s => !string.IsNullOrEmpty(s?.Serial)).Select(s => s.Serial).Distinct());
            Assigned = protect ? ProtectUserInformation(ID, value) : value;
        }

        /// <summary>Protects a value stored with the user, as <see cref="ProtectCustomSecurity"/> does.</summary>
        public static string ProtectUserInformation(Guid id, string value)
        {
            return ProtectCustomSecurity(id.ToString(), value);
        }

        private string repositoryNames;
        private string roleNames;

        public UserSecurityEntity()
        {
            CreatedByLoggedUserName = String.Empty;
            CreatedByUserName = String.Empty;
            CustomSecurity = String.Empty;
            HasAccessLauncher = true;
            HasAccessPVM = true;
            HasAccessRDM = true;
            HasAccessWeb = true;
            HasAccessWebLogin = true;
            ID = Guid.NewGuid();
            IsEnabled = true;
            LoginEmail = String.Empty;
            ModifiedLoggedUserName = String.Empty;
            ModifiedUserName = String.Empty;
            Name = String.Empty;
            Repositories = String.Empty;
            SecurityKey = String.Empty;
            UPN = String.Empty;
            
        }

        /// <summary>
        /// Uses a SQL server authentication type, which should be a valid server user type.
        /// </summary>
        public int? AuthenticationType { get; set; }

        /// <summary>
        /// Specifies if a the user can add some connection in the repository.
        /// </summary>
        [DefaultValue(false)]
        public bool CanAdd { get; set; }

        /// <summary>
        /// Specifies if the user can remove some connection in the repository.
        /// </summary>
        [DefaultValue(false)]
        public bool CanDelete { get; set; }

        /// <summary>
        /// Specifies if the user can edit some connection in the repository.
        /// </summary>
        [DefaultValue(false)]
        public bool CanEdit { get; set; }

        /// <summary>
        /// Gets or sets the name of the user who performed the creation of the instance. 
        /// This is a user who is in the database.
        /// </summary>
        /// <value>The name of the created by logged user.</value>
        [System.ComponentModel.DefaultValue("")]
        public string CreatedByLoggedUserName { get; set; }

        /// <summary>
        /// Gets or sets the name of the user who performed the creation of the instance. 
        /// This is the user set in the connection, which could be different in account and password of what is set in the database.
        /// </summary>
        /// <value>The name of the created by user.</value>
        [System.ComponentModel.DefaultValue("")]
        public string CreatedByUserName { get; set; }

        /// <summary>
        /// Gets or sets the creation date.
        /// </summary>
        /// <value>The date the connection was created.</value>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Gets or sets the custom security.
        /// 
        /// Serialized when put in the database
        /// </summary>
        /// <value>The custom security.</value>
        [System.ComponentModel.DefaultValue("")]
        public string CustomSecurity { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [has access launcher].
        /// </summary>
        /// <value><c>true</c> if [has access launcher]; otherwise, <c>false</c>.</value>
        [System.ComponentModel.DefaultValue(true)]
        public bool HasAccessLauncher { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [has access PVM].
        /// </summary>
        /// <value><c>true</c> if [has access PVM]; otherwise, <c>false</c>.</value>
        [System.ComponentModel.DefaultValue(true)]
        public bool HasAccessPVM { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user has access rdm.
        /// </summary>
        /// <value><c>true</c> if the user has access rdm; otherwise, <c>false</c>.</value>
        [System.ComponentModel.DefaultValue(true)]
        public bool HasAccessRDM { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user has access the web interface.
        /// </summary>
        /// <value><c>true</c> if the user has access the web interface; otherwise, <c>false</c>.</value>
        [System.ComponentModel.DefaultValue(true)]
        public bool HasAccessWeb { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [has access web login].
        /// </summary>
        /// <value><c>true</c> if [has access web login]; otherwise, <c>false</c>.</value>
        [System.ComponentModel.DefaultValue(true)]
        public bool HasAccessWebLogin { get; set; }

        /// <summary>
        /// Gets or sets the ID that can uniquely identify the connection.
        /// </summary>
        /// <value>The ID of the connection</value>
        public Guid ID { get; set; } 

        /// <summary>
        /// Gets or sets a value indicating whether this instance is administrator.
        /// </summary>
        /// <value><c>true</c> if this instance is administration; otherwise, <c>false</c>.</value>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsAdministrator { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this instance is enabled.
		/// </summary>
		/// <value><c>true</c> if this instance is enabled; otherwise, <c>false</c>.</value>
		[System.ComponentModel.DefaultValue(true)]
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is locked out.
        /// </summary>
        /// <value><c>true</c> if this instance is locked out; otherwise, <c>false</c>.</value>
        [System.ComponentModel.DefaultValue(false)]
        public bool IsLockedOut { get; set; }

        /// <summary>
        /// Gets or sets the last lockout date.
        /// </summary>
        /// <value>The last lockout date.</value>
        public DateTime? LastLockoutDate { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string LoginEmail { get; set; }

        /// <summary>
        /// Gets or sets the date of the last change of the instance.
        /// </summary>
        /// <value>The date the connection was created.</value>
        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// Gets or sets the name of the user who performed the last modification of the instance. 
        /// This is a user who is in the database.
        /// </summary>
        /// <value>The name of the modified by logged user.</value>
        [System.ComponentModel.DefaultValue("")]
        public string ModifiedLoggedUserName { get; set; }

        /// <summary>
        /// Gets or sets the name of the user who performed the last modification of the instance. 
        /// This is the user set in the connection, which could be different in account and password of what is set in the database.
        /// </summary>
        /// <value>The name of the modified by user.</value>
        [System.ComponentModel.DefaultValue("")]
        public string ModifiedUserName { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>The name of the user.</value> 
        [System.ComponentModel.DefaultValue("")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the repositories.
        /// </summary>
        /// <value>The repositories.</value>
        [System.ComponentModel.DefaultValue("")]
        public string Repositories { get; set; }

        /// <summary>
        /// Gets or sets the security key.
        /// </summary>
        /// <value>The security key.</value>
        [DefaultValue("")]
        public string SecurityKey { get; set; }

        /// <summary>
        /// Gets or sets the UPN.
        /// </summary>
        /// <value>The UPN.</value>
        [System.ComponentModel.DefaultValue("")]
        public string UPN { get; set; }

        /// <summary>
        /// Gets or sets the type of the user.
        /// </summary>
        /// <value>The type of the user.</value>
        [System.ComponentModel.DefaultValue(0)]
        public int UserType { get; set; }

        /// <summary>
        /// Get a custom security object.
        /// </summary>
        public CustomSecurity CustomSecurityEntity { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to delete or not the SQL Login if the enabled status is modified.
        /// </summary>
        [XmlIgnore]
        public DefaultBoolean DeleteSQLLogin { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the user type is assumed.
        /// </summary>
        [DefaultValue(false)]
        public bool IsServerUserTypeAssumed { get; set; }

        /// <summary>
        /// Repositories the entities.
        /// </summary>
        public Repository[] RepositoryEntities { get; set; }

        /// <summary>
        /// Gets the repository names.
        /// </summary>
        /// <value>The repository names.</value>
        public string RepositoryNames
        {
            // Computed once and cached in repositoryNames. Later changes to Repositories,
            // CustomSecurity or the provider do not show here until a new instance is made.
            get
            {
                if (this.repositoryNames != null)
                    return this.repositoryNames;

                // Merges the user's own repositories with those granted through custom roles. An
                // entry held both ways keeps only its first occurrence by ID.
                var r1 = GetRepositories();
                string[] roles = this.GetCustomSecurityObject().CustomRoles;
                Repository[] r2 = this.GetRoleRepositories(roles);

                var repositories = r1.Union(r2).DistinctBy(repository => repository.ID).ToArray();

                List<string> repositoriesList = new List<string>();

                foreach (var r in repositories)
                {
                    // With no provider every repository is skipped, so the cached result is an
                    // empty string for the rest of this instance's life.
                    if (Managers.ConnectionManager.DataSource == null)
                        continue;

                    string name = Managers.RepositoryManager.GetRepositoryName(r.ID.ToString());

                    // Repositories the provider cannot name are left out rather than shown blank.
                    if (!String.IsNullOrEmpty(name))
                    {
                        repositoriesList.Add(name);
                    }
                }

                // Sorted so the joined text is stable whatever order the XML and role lookups
                // returned.
                repositoriesList.Sort(String.Compare);

                // One name per line, ready for display in a multi-line cell.
                this.repositoryNames = repositoriesList.ToArray().Concat(Environment.NewLine);
                return this.repositoryNames;
            }
        }

        /// <summary>
        /// Gets the role names.
        /// </summary>
        /// <value>The role names.</value>
        [JsonIgnore]
        public string RoleNames
        {
            // Cached like RepositoryNames: the first read fixes the value for this instance.
            get
            {
                if (this.roleNames != null)
                    return this.roleNames;

                string[] roles = this.GetCustomSecurityObject().CustomRoles;

                List<string> names = new List<string>();

                foreach (string role in roles)
                {
                    // Unlike RepositoryNames there is no provider check here, so a missing
                    // provider reaches this call for every role.
                    string roleName = Managers.ConnectionManager.DataSource.Context.Role.GetRoleName(role);

                    if (!String.IsNullOrEmpty(roleName))
                    {
                        names.Add(roleName);
                    }
                }
                // Unnamed roles were dropped above; the rest are ordered before joining with new
                // lines.
                names.Sort(String.Compare);
                this.roleNames = names.ToArray().Concat(Environment.NewLine);
                return this.roleNames;
            }
        }

        /// <summary>
        /// Gets the type of the server user.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public ServerUserType ServerUserType
        {
            // A null AuthenticationType reads as ServerUserType.None. Setting any value, None
            // included, stores a non-null number.
            get { return (ServerUserType)(AuthenticationType ?? (int)ServerUserType.None); }
            set { AuthenticationType = (int)value; }
        }

        /// <summary>
        /// Gets the type of the UserTypeString.
        /// </summary>
        public string ServerUserTypeString
        {
            get
            {
                // Returns null when no resources are loaded.
                return Kernel.LocalizationService?.GetEnumText(this.ServerUserType);
            }
        }

        /// <summary>
        /// Gets or sets the user license type mode.
        /// </summary>
        [DefaultValue(UserLicenceTypeMode.Default)]
        public UserLicenceTypeMode UserLicenceType { get; set; }

        /// <summary>
        /// Gets the type of the user string.
        /// </summary>
        public string UserTypeString
        {
            get
            {
                if (Kernel.LocalizationService == null)
                    return null;

                // Administrator wins over every other flag.
                if (this.IsAdministrator)
                    return Kernel.LocalizationService.GetEnumText(Daldevel.RemoteDesktopManager.UserType.Admin);
                // Full User needs all three of add, edit and delete. The custom security must also
                // allow moving and must not deny adding in the root. Anything short of that falls
                // through.
                if (this.CanAdd && this.CanDelete && this.CanEdit)
                {
                    var customSecurity = GetCustomSecurityObject();
                    if (!customSecurity.DenyAddInRoot && customSecurity.CanMove)
                    {
                        return Kernel.LocalizationService.GetEnumText(Daldevel.RemoteDesktopManager.UserType.User);
                    }
                }
                // ReadOnly only when none of the three rights is held. Any mix, or all three
                // without the custom-security conditions, is Restricted.
                if (!this.CanAdd && !this.CanDelete && !this.CanEdit)
                    return Kernel.LocalizationService.GetEnumText(Daldevel.RemoteDesktopManager.UserType.ReadOnly);

                return Kernel.LocalizationService.GetEnumText(Daldevel.RemoteDesktopManager.UserType.Restricted);
            }
        }

        /// <summary>
        /// Protects the custom security.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string ProtectCustomSecurity(string id, string xml)
        {
            return xml;
        }

        /// <summary>
        /// Creates an instance of the <see cref="UserSecurityEntity"/> class from a <see cref="RoleInfoEntity"/> instance.
        /// </summary>
        /// <param name="roleInfo">The role info.</param>
        /// <returns>UserSecurityEntity.</returns>
        public static UserSecurityEntity ToEntity(RoleInfoEntity roleInfo)
        {
            // Null in gives null out, as with the other ToEntity overloads.
            if (roleInfo == null)
                return null;

            UserSecurityEntity entity = new UserSecurityEntity();

            entity.FromRoleInfoEntity(roleInfo);
            return entity;
        }

        /// <summary>
        /// Creates an instance of the <see cref="UserSecurityEntity"/> class from a <see cref="UserInfoEntity"/> instance.
        /// </summary>
        /// <param name="userInfo">The user info.</param>
        /// <returns>UserSecurityEntity.</returns>
        public static UserSecurityEntity ToEntity(UserInfoEntity userInfo)
        {
            if (userInfo == null)
                return null;

            UserSecurityEntity entity = new UserSecurityEntity();

            entity.FromUserInfoEntity(userInfo);
            return entity;
        }

        /// <summary>
        /// Converts to entity.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <returns>UserSecurityEntity.</returns>
        public static UserSecurityEntity ToEntity(DataRow row)
        {
           // A null row yields null rather than an empty entity.
           if (row == null)
                return null;

            UserSecurityEntity entity = new UserSecurityEntity();

            entity.FromDataRow(row);
            return entity;
        }

        /// <summary>
        /// Updates the instance using values from a <see cref="DataRow"/> typically found in a <see cref="DataTable"/> object.
        /// </summary>
        /// <param name="row">An object that contains values used to update the current instance.</param>
        public void FromDataRow(DataRow row)
        {
            // Unlike ToEntity, this leaves the instance untouched on a null row.
            if (row == null)
                return;

            var idString = row.StringOrEmpty("ID");
            // An empty or malformed ID column makes the Guid constructor throw, leaving the
            // instance partly updated only in the sense that nothing after this line runs.
            this.ID = new Guid(idString);
            this.Name = row.StringOrEmpty("Name");
            this.IsAdministrator = row.BoolOrDefault("IsAdministrator");
            // Administrator implies add, edit and delete whatever the row says, so the order
            // matters: IsAdministrator must be read first.
            this.CanAdd = row.BoolOrDefault("CanAdd") || this.IsAdministrator;
            this.CanEdit = row.BoolOrDefault("CanEdit") || this.IsAdministrator;
            this.CanDelete = row.BoolOrDefault("CanDelete") || this.IsAdministrator;
            // Missing or null flag columns default to true here, so an older schema leaves access
            // and enablement on.
            this.IsEnabled = row.BoolOrDefault("IsEnabled", true);
            this.CustomSecurity = row.StringOrEmpty("CustomSecurity");
            this.UserType =  row.NumberOrDefault("fldUserTypeID", 0);
            this.AuthenticationType = row.NumberOrNull("fldUserTypeIDAuthentication");
            this.Repositories = row.StringOrEmpty("Repositories");
            // Must follow the Repositories assignment because it parses that string; see
            // GetRepositories for the default-repository toggle.
            this.RepositoryEntities = GetRepositories();
            this.IsLockedOut = row.BoolOrDefault("IsLockedOut", false);
            this.UserLicenceType = (UserLicenceTypeMode)row.NumberOrDefault("fldUserLicenceType", 0);
            this.HasAccessRDM = row.BoolOrDefault("fldHasAccessRDM", true);
            this.HasAccessPVM = row.BoolOrDefault("fldHasAccessPVM", true);
            this.HasAccessWeb = row.BoolOrDefault("fldHasAccessWeb", true);
            this.HasAccessWebLogin = row.BoolOrDefault("fldHasAccessWebLogin", true);
            this.HasAccessLauncher = row.BoolOrDefault("fldHasAccessLauncher", true);
            this.HasUserVaultAccess = row.BoolOrDefault("HasUserVaultAccess", true);
            this.Assigned = row.StringOrEmpty("Assigned");
            this.LinkedAccountIDWasReadFromTheDataSource = row.Table.Columns.Contains("LinkedAccountID");
            if (this.LinkedAccountIDWasReadFromTheDataSource)
            {
                this.LinkedAccountID = row.GetValueEx<Guid?>("LinkedAccountID");
                this.linkedAccountIDRaw = row.GetValueEx<Guid?>("LinkedAccountIDRaw");
            }
            
            // These columns may be absent from the table, so they are checked before reading to
            // avoid a missing-column lookup.
            if (row.Table.Columns["LoginEmail"] != null)
                this.LoginEmail = row.StringOrEmpty("LoginEmail");
            else
                this.LoginEmail = String.Empty;

            if (row.Table.Columns["UPN"] != null)
                this.UPN = row.StringOrEmpty("UPN");
            else
                this.UPN = String.Empty;

            
            // Only when the row carries no authentication type is one inferred, and the result is
            // flagged as assumed.
            if (this.ServerUserType == ServerUserType.None)
            {
                // A non-empty Username column is taken to mean a built-in account.
                var hasUsername = !String.IsNullOrEmpty(row.StringOrEmpty("Username"));
                if(hasUsername)
                {
                    this.ServerUserType = ServerUserType.Builtin;
                }
                else
                {
                    // Otherwise the domain part of Name decides. The local machine name means a
                    // local Windows account. Any other domain means a domain account. No domain
                    // means a SQL Server login.
                    var domainName = Managers.DomainManager.GetDomain(this.Name);
                    if(domainName.AreCaseInsensitiveEquals(Environment.MachineName))
                        this.ServerUserType = ServerUserType.LocalWindows;
                    else if(!String.IsNullOrEmpty(domainName))
                        this.ServerUserType = ServerUserType.Domain;
                    else
                        this.ServerUserType = ServerUserType.SqlServer;
                }

                // Every branch above sets a value other than None, so this is true whenever the
                // block runs.
                this.IsServerUserTypeAssumed = this.ServerUserType != ServerUserType.None;
            }
        }

        /// <summary>
        /// Updates the instance using values from a <see cref="RoleInfoEntity"/>.
        /// </summary>
        /// <param name="roleInfo">An object that contains values used to update the current instance.</param>
        public void FromRoleInfoEntity(RoleInfoEntity roleInfo)
        {
            if (roleInfo == null)
                return;

            this.ID = roleInfo.ID;
            this.Name = roleInfo.Name;
            this.IsAdministrator = roleInfo.IsAdministrator;
            this.CanAdd = roleInfo.CanAdd;
            this.CanEdit = roleInfo.CanEdit;
            this.CanDelete = roleInfo.CanDelete;
            this.IsEnabled = roleInfo.IsEnabled;
            this.CustomSecurity = roleInfo.CustomSecurity;
            // Roles are marked with user type 1; FromUserInfoEntity uses 0 for users.
            this.UserType = 1;

            this.HasAccessRDM = roleInfo.HasAccessRDM;
            this.HasAccessPVM = roleInfo.HasAccessPVM;
            this.HasAccessWeb = roleInfo.HasAccessWeb;
            this.HasAccessWebLogin = roleInfo.HasAccessWebLogin;
            this.HasAccessLauncher = roleInfo.HasAccessLauncher;
        }

        /// <summary>
        /// Updates the instance using values from a <see cref="UserInfoEntity"/>.
        /// </summary>
        /// <param name="userInfo">An object that contains values used to update the current instance.</param>
        public void FromUserInfoEntity(UserInfoEntity userInfo)
        {
            if (userInfo == null)
                return;

            this.ID = userInfo.ID;
            this.Name = userInfo.Name;
            this.IsAdministrator = userInfo.IsAdministrator;
            this.CanAdd = userInfo.CanAdd;
            this.CanEdit = userInfo.CanEdit;
            this.CanDelete = userInfo.CanDelete;
            this.IsEnabled = userInfo.IsEnabled;
            this.CustomSecurity = userInfo.CustomSecurity;
            // Only the fields listed here are copied; everything else keeps its current or
            // constructor value.
            this.UserType = 0;

            this.HasAccessRDM = userInfo.HasAccessRDM;
            this.HasAccessPVM = userInfo.HasAccessPVM;
            this.HasAccessWeb = userInfo.HasAccessWeb;
            this.HasAccessWebLogin = userInfo.HasAccessWebLogin;
            this.HasAccessLauncher = userInfo.HasAccessLauncher;
        }

        /// <summary>
        /// Gets the custom security object.
        /// </summary>
        /// <returns>CustomSecurity.</returns>
        public CustomSecurity GetCustomSecurityObject()
        {
            // Empty or null text yields a fresh default object, never null.
            if (string.IsNullOrEmpty(this.CustomSecurity))
                return new CustomSecurity();

            // Parsed anew on every call, so changes to the returned object are lost unless passed
            // to SaveCustomSecurityObject.
            CustomSecurity customSecurity = this.CustomSecurity.FromXml<CustomSecurity>(true);

            // Azure AD users are always reported as contained database users. This is forced only
            // on the returned object, not written back to CustomSecurity.
            if (this.ServerUserType == ServerUserType.AzureAD)
            {
                if (!customSecurity.ContainedDatabaseUser)
                {
                    customSecurity.ContainedDatabaseUser = true;
                 }
            }

            return customSecurity;
        }

        /// <summary>
        /// Gets the protect custom security.
        /// </summary>
        /// <returns>System.String.</returns>
        public string GetProtectCustomSecurity()
        {
            return ProtectCustomSecurity(ID.ToString(), this.CustomSecurity);
        }

        /// <summary>
        /// Gets the repositories.
        /// </summary>
        public Repository[] GetRepositories()
        {
            // No stored XML means the default data source only.
            if (string.IsNullOrEmpty(this.Repositories))
                return new[] { new Repository(RepositoryConsts.DefaultRepositoryID) };

            // The default data source is toggled rather than just added. Stored [A] reads back as
            // [A, default], and stored [A, default] reads back as [A]. This mirrors
            // SaveRepositories, so a save followed by a read returns the original list.
            var ss = ((Repository[])this.Repositories.FromXml(typeof(Repository[]), true, null)).ToList();
            var def = ss.FirstOrDefault(r => r.ID == RepositoryConsts.DefaultRepositoryID);

            if (def == null)
                ss.Add(new Repository(RepositoryConsts.DefaultRepositoryID));
            else
                ss.Remove(def);

            return ss.ToArray();
        }

        /// <summary>
        /// Saves the custom security object.
        /// </summary>
        /// <param name="value">The value.</param>
        public void SaveCustomSecurityObject(CustomSecurity value)
        {
            // A null value clears CustomSecurity to null, which GetCustomSecurityObject then
            // treats as a default object.
            this.CustomSecurity = value == null ? (string)null : value.ToXml();
        }

        /// <summary>
        /// Saves the repositories.
        /// </summary>
        /// <param name="repositories"></param>
        public void SaveRepositories(RepositoryEntity[] repositories)
        {
            // Only the IDs are kept. A null array throws here, unlike the Repository[] overload.
            this.SaveRepositories(repositories.Select(r => new Repository(r.ID)).ToArray());
        }

        /// <summary>
        /// Saves the repositories.
        /// </summary>
        public void SaveRepositories(Repository[] repositories)
        {
            // Null stores null, which reads back as the default data source alone.
            if (repositories == null)
            {
                Repositories = null;
                return;
            }

            // Same toggle as GetRepositories. Saving an empty array stores [default], which reads
            // back as an empty list, not the default. Saving [A] stores [A, default].
            var ss = repositories.ToList();

            var def = ss.FirstOrDefault(r => r.ID == RepositoryConsts.DefaultRepositoryID);

            if (def == null)
                ss.Add(new Repository(RepositoryConsts.DefaultRepositoryID));
            else
                ss.Remove(def);

            Repositories = ss.ToArray().ToXml();
        }

        /// <summary>
        /// Determines whether the LastLockoutDate property should be persisted.
        /// </summary>
        /// <returns><playcode>true</playcode> if the LastLockoutDate property should be
        /// persisted; otherwise, <playcode>false</playcode>.</returns>
        public bool ShouldSerializeLastLockoutDate()
        {
            return LastLockoutDate != null;
        }
        
        /// <summary>
        /// Determines whether the ModifiedDate property should be persisted.
        /// </summary>
        /// <returns><playcode>true</playcode> if the ModifiedDate property should be
        /// persisted; otherwise, <playcode>false</playcode>.</returns>
        public bool ShouldSerializeModifiedDate()
        {
            return ModifiedDate != null;
        }

        /// <summary>
        /// Gets the role repositories.
        /// </summary>
        /// <returns>Repositories.</returns>
        private Repository[] GetRoleRepositories(string[] roles)
        {
            // Null or empty role lists give an empty array without touching the provider.
            if (roles.IsNullOrEmpty())
                return new Repository[0];

            List<Repository> repositories = new List<Repository>();
            foreach (var role in roles)
            {
                repositories.AddRange(Managers.ConnectionManager.DataSource.Context.Role.GetRole(role)?.UserSecurity.GetRepositories() ?? new Repository[0]);
            }

            // One role's repositories may overlap another's; duplicates by ID are dropped, keeping
            // the first.
            return repositories.DistinctBy(repository => repository.ID).ToArray();
        }
    }
}
