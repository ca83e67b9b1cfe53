/*
 * Models a user account and fills it from a data row, a role record or a user record, each through
 * a static ToEntity that returns null on null input and otherwise calls the matching From method
 * on a new instance. The password is stored only in encrypted form in SafePassword: Password
 * encrypts on set and decrypts on get, both using the key from Key(). Two-factor settings live as
 * XML inside SecurityKey and are parsed and rewritten on every access to TwoFactorInfo. MetaData
 * parses the Data XML once and keeps the result.
 */
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using Daldevel.RemoteDesktopManager.Business.Info;  
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class UserAccountEntity
	{
		/// <summary>The user's entry overrides: in the old storage and in the current one.</summary>
		public string ConnectionOverridesLegacy { get; set; }

		public string ConnectionOverridesSafe { get; set; }

		public DateTime? LastPasswordChangedDate { get; set; }

        private string safePassword;

		/// <summary>
		/// Every string field starts empty rather than null, and each new instance gets a fresh
		/// random ID, which the From methods overwrite when they copy a source record.
		/// </summary>
		public UserAccountEntity()
		{
			ConnectionOverrides = string.Empty;
			ConnectionOverridesCacheID = string.Empty;
			CreatedByLoggedUserName = string.Empty;
			CreatedByUserName = string.Empty;
			Data = string.Empty;
			Email = string.Empty;
			FullName = string.Empty;
            ID = Guid.NewGuid();
			ModifiedLoggedUserName = string.Empty;
			ModifiedUserName = string.Empty;
			SecurityKey = string.Empty;
		}
		
        [DefaultValue("")]
        public string ConnectionOverrides { get; set; }

        [DefaultValue("")]
        public string ConnectionOverridesCacheID { get; set; }

        [DefaultValue("")]
        public string CreatedByLoggedUserName { get; set; }

        [DefaultValue("")]
        public string CreatedByUserName { get; set; }

        public DateTime CreationDate { get; set; }

        [DefaultValue("")]
        public string Data { get; set; }

        [DefaultValue("")]
        public string Email { get; set; }

        [DefaultValue("")]
        public string FullName { get; set; }

        public Guid ID { get; set; }

        [DefaultValue(false)]
        public bool IsOwner { get; set; }

        [DefaultValue(false)]
        public bool IsTemplate { get; set; }

        public DateTime? LastLoginDate { get; set; }

        public DateTime? ModifiedDate { get; set; }

        [DefaultValue("")]
        public string ModifiedLoggedUserName
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ModifiedUserName { get; set; }

        [DefaultValue(false)]
        public bool ResetTwoFactor { get; set; }

        [DefaultValue("")]
        public string SecurityKey { get; set; }

        [DefaultValue(false)]
        public bool UserMustChangePasswordAtNextLogon { get; set; }

        public bool HasPrivateVault { get; set; }

        /// <summary>
        /// Any non-empty override text counts as specific settings; null and empty both give false.
        /// </summary>
        public bool HasSpecificSettings
        {
            get
            {
		        return string.IsNullOrEmpty(ConnectionOverrides) == false;
            }
        }

        public bool IsChangePasswordAllowed { get; set; }

        [JsonIgnore]
        private UserMetaData metaData;

        [JsonIgnore]
        public UserMetaData MetaData
        {
            get
            {
                // After the first successful parse the cached object is returned, so later changes
                // to Data are not picked up. An empty Data returns null without caching, so a Data
                // set afterwards is still parsed.
                if (metaData != null)
                {
                    return metaData;
                }

		        if (string.IsNullOrEmpty(Data))
			        return null;
                
                metaData = UserMetaData.FromXml(Data);

                return metaData;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get
            {
                // An empty stored value yields an empty string without calling the decryptor;
                // otherwise SafePassword is decrypted with the key from Key().
                if (string.IsNullOrEmpty(SafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(SafePassword, Key());
            }

            set
            {
                // Null or empty input clears SafePassword instead of being encrypted, so the
                // getter later returns an empty string.
                if (string.IsNullOrEmpty(value))
                {
                    SafePassword = string.Empty;
                }
                else
                {
                    SafePassword = Managers.EncryptionManager.EncryptBasic(value, Key());
                }
            }
        }

        [DefaultValue(UserEntityPasswordFormat.IdentityV2)]
        public UserEntityPasswordFormat PasswordFormat { get; set; }

        /// <summary>
        /// Holds the encrypted password; the getter turns a null backing field into an empty
        /// string, so callers and ShouldSerializeSafePassword never see null.
        /// </summary>
        [JsonIgnore]
        public string SafePassword
        {
            get
            {
                if (safePassword == null)
                {
                    return string.Empty;
                }

                return safePassword;
            }

            set
            {
                safePassword = value;
            }
        }

        [System.Xml.Serialization.XmlIgnore]
        public TwoFactorInfo TwoFactorInfo
        {
            // Each read parses SecurityKey afresh and returns a new object, so edits to the result
            // are kept only when it is assigned back through the setter.
            get
            {
                if (string.IsNullOrWhiteSpace(SecurityKey))
                {
                    return new TwoFactorInfo();
                }

                SecurityKeyInfo securityKeyInfo = XmlUtils.FromXml<SecurityKeyInfo>(SecurityKey, false);

                if ((securityKeyInfo == null) || (securityKeyInfo.TwoFactorInfo == null))
                {
                    return new TwoFactorInfo();
                }

                // For the MDDC type, the returned copy reports neither configured nor
                // pre-configured; the SecurityKey text itself is not changed by this read.
                if (securityKeyInfo.TwoFactorInfo.AuthenticationType == TwoFactorAuthenticationType.MDDC)
                {
                    if ((securityKeyInfo.TwoFactorInfo.IsConfigured) ||
                        (securityKeyInfo.TwoFactorInfo.IsPreConfigured))
                    {
                        securityKeyInfo.TwoFactorInfo.IsConfigured = false;
                        securityKeyInfo.TwoFactorInfo.IsPreConfigured = false;
                    }
                }

                return securityKeyInfo.TwoFactorInfo;
            }

            set
            {
                // A null assignment is ignored, leaving SecurityKey as it was.
                if (value == null)
                {
                    return;
                }

                SecurityKeyInfo securityKeyInfo = null;
                
                if (!string.IsNullOrWhiteSpace(SecurityKey))
                {
                    securityKeyInfo = XmlUtils.FromXml<SecurityKeyInfo>(SecurityKey, false);
                }

                // When SecurityKey is blank or has no two-factor block, a new SecurityKeyInfo is
                // built and tagged with this account's ID. Otherwise the parsed one is reused, so
                // its other fields survive the rewrite.
                if ((securityKeyInfo == null) || (securityKeyInfo.TwoFactorInfo == null))
                {
                    securityKeyInfo = new SecurityKeyInfo();
                    securityKeyInfo.UserInfoID = ID.ToString();
                }

                securityKeyInfo.TwoFactorInfo = value;

                // The whole SecurityKeyInfo is serialized back, replacing the previous SecurityKey
                // text.
                SecurityKey = securityKeyInfo.ToXml(); 
            }
        }

        public static UserAccountEntity ToEntity(RoleInfoEntity roleInfo)
		{
			if (roleInfo == null)
				return null;

			var ret = new UserAccountEntity();
			ret.FromRoleInfoEntity(roleInfo);
			return ret;
        }

		public static UserAccountEntity ToEntity(UserInfoEntity userInfo)
		{
			if (userInfo == null)
				return null;

			var ret = new UserAccountEntity();
			ret.FromUserInfoEntity(userInfo);
			return ret;
		}

		public static UserAccountEntity ToEntity(DataRow row)
		{
			if (row == null)
				return null;

			var ret = new UserAccountEntity();
			ret.FromDataRow(row);
			return ret;
		}

		public void FromDataRow(DataRow row)
		{
			if (row == null)
				return;

			// The ID column must hold GUID text; otherwise the Guid constructor throws, and no
			// further columns are read.
			string idStr = row.GetString("ID");
			ID = new Guid(idStr);

			ConnectionOverrides = row.GetString("ConnectionOverrides");
			CreatedByLoggedUserName = row.GetString("CreatedByLoggedUserName");
			CreatedByUserName = row.GetString("CreatedByUserName");
			CreationDate = row.GetDateTime("CreationDate").GetValueOrDefault();
			Data = row.GetString("Data");
			Email = row.GetString("Email");
			FullName = row.GetString("FullName");
			IsTemplate = row.GetBool("IsTemplate", false);
			LastLoginDate = row.GetDateTimeNull("LastLoginDate");
			ModifiedDate = row.GetDateTimeNull("ModifiedDate");
			ModifiedLoggedUserName = row.GetString("ModifiedLoggedUserName");
			ModifiedUserName = row.GetString("ModifiedUserName");
			ResetTwoFactor = row.GetBool("ResetTwoFactor", false);
			SecurityKey = row.GetString("SecurityKey");
			UserMustChangePasswordAtNextLogon = row.GetBool("UserMustChangePasswordAtNextLogon", false);
			// HasPrivateVault records only whether the PrivateVault column has any text.
			HasPrivateVault = string.IsNullOrEmpty(row.GetString("PrivateVault")) == false;
            // IdentityV1 is the fallback passed for the IdentityFormat column.
            PasswordFormat = (UserEntityPasswordFormat)row.GetInt("IdentityFormat", (int)UserEntityPasswordFormat.IdentityV1);

            // A null Type column is treated as SqlServer.
            var serverUserType = (ServerUserType) (row.GetIntNull("Type") ?? (int) ServerUserType.SqlServer);

            // Only Standard and SqlServer users start out allowed to change their password; every
            // other type gets false.
            IsChangePasswordAllowed = serverUserType == ServerUserType.Standard ||
                                      serverUserType == ServerUserType.SqlServer;

            // A SqlServer user loses the right when the CustomSecurity XML enables integrated
            // security. For example, Type null with IntegratedSecurity true gives SqlServer and
            // then false, while empty CustomSecurity text keeps true.
            if (serverUserType == ServerUserType.SqlServer)
            {
                var customSecurityValue = row.GetString("CustomSecurity");

                if (string.IsNullOrEmpty(customSecurityValue) == false)
                {
                    CustomSecurity cs = XmlUtils.FromXml<CustomSecurity>(customSecurityValue, true);
                    IsChangePasswordAllowed = cs.IntegratedSecurity == false;
                }
            }
		}

		/// <summary>
		/// A role maps onto an account with only its ID and with its Description as the full name;
		/// every other field keeps its current value.
		/// </summary>
		public void FromRoleInfoEntity(RoleInfoEntity roleInfo)
		{
			if (roleInfo == null)
				return;

			ID = roleInfo.ID;
			FullName = roleInfo.Description;
		}

		/// <summary>
		/// Copies the ID, owner flag, overrides, email, full name and password-change permission;
		/// other fields, including SecurityKey and Data, are left untouched.
		/// </summary>
		public void FromUserInfoEntity(UserInfoEntity userInfo)
		{
			if (userInfo == null)
				return;

			ID = userInfo.ID;
			IsOwner = userInfo.IsOwner;
			ConnectionOverrides = userInfo.ConnectionOverrides;
			Email = userInfo.Email;
			FullName = userInfo.FullName;
			IsChangePasswordAllowed = userInfo.IsChangePasswordAllowed;
		}

        /// <summary>
        /// Lets the serializer omit SafePassword when it is empty.
        /// </summary>
        public bool ShouldSerializeSafePassword()
        {
            return !string.IsNullOrEmpty(SafePassword);
        }

        /// <summary>
        /// Both the Password getter and setter take their key from here, so a value written through
        /// the setter is read back with the same key.
        /// </summary>
        private static string Key()
        {
            return "PLACEHOLDER_ENCRYPTION_KEY";
        }
    }
}
