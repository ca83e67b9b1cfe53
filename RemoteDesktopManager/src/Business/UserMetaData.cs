/*
 * Holds three serializable records: a user's profile and rights, a Splunk connection's host, and a
 * user's two-factor setup. UserMetaData converts to and from XML and leaves empty arrays out of
 * the output. TwoFactorInfo keeps its alternate backup codes in two forms: an encrypted array that
 * is serialized, and a private plain-text cache. SetAlternateBackupCodes fills both, and
 * GetAlternateBackupCodes decrypts into the cache on demand.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	public class UserMetaData
	{
		/// <summary>
		/// Each value set here equals the property's DefaultValue attribute, so the XML serializer
		/// leaves it out and a later load gets it back from this constructor. Keep the two in step
		/// when changing a default. Arrays start empty rather than null.
		/// </summary>
		public UserMetaData()
		{
			this.CanAdd = true;
			this.CanDelete = true;
			this.CanEdit = true;
			this.CustomSecurity = string.Empty;
			this.Description = string.Empty;
			this.Email = string.Empty;
			this.FullName = string.Empty;
			this.IsAdministrator = false;
			this.IsEnabled = true;
			this.IsTemplate = false;
			this.Name = string.Empty;
			this.ServerUserType = ServerUserType.SqlServer;
			this.SecurityKey = string.Empty;
			this.UserType = string.Empty;
			this.FirsName = string.Empty;
			this.LastName = string.Empty;
			this.Roles = new string[0];
			this.Groups = new string[0];
			this.GroupInfos = new Guid[0];

			this.HasAccessRDM = true;
			this.HasAccessPVM = true;
			this.HasAccessWeb = true;
			this.HasAccessWebLogin = true;
			this.HasAccessLauncher = true;
		}

		[DefaultValue(true)]
		public bool CanAdd
		{
			get;
			set;
		}

		[DefaultValue(true)]
		public bool CanDelete
		{
			get;
			set;
		}

		[DefaultValue(true)]
		public bool CanEdit
		{
			get;
			set;
		}

		[DefaultValue("")]
		public string CustomSecurity
		{
			get;
			set;
		}

		[DefaultValue("")]
		public string Description
		{
			get;
			set;
		}

		[DefaultValue("")]
		public string Email
		{
			get;
			set;
		}

		[DefaultValue("")]
		public string FirsName
		{
			get;
			set;
		}

		[DefaultValue("")]
		public string FullName
		{
			get;
			set;
		}

		public Guid[] GroupInfos
		{
			get;
			set;
		}

		public string[] Groups
		{
			get;
			set;
		}

		[DefaultValue(true)]
		public bool HasAccessPVM
		{
			get;
			set;
		}

		[DefaultValue(true)]
		public bool HasAccessRDM
		{
			get;
			set;
		}

		[DefaultValue(true)]
		public bool HasAccessWeb
		{
			get;
			set;
		}

		[DefaultValue(true)]
		public bool HasAccessWebLogin
		{
			get;
			set;
		}

		[DefaultValue(true)]
		public bool HasAccessLauncher
		{
			get;
			set;
		}

		[DefaultValue(false)]
		public bool IsAdministrator
		{
			get;
			set;
		}

		[DefaultValue(true)]
		public bool IsEnabled
		{
			get;
			set;
		}

		[DefaultValue(false)]
		public bool IsTemplate
		{
			get;
			set;
		}

		[DefaultValue("")]
		public string LastName
		{
			get;
			set;
		}

		[DefaultValue("")]
		public string Name
		{
			get;
			set;
		}

		public string[] Roles
		{
			get;
			set;
		}

		[DefaultValue("")]
		public string SecurityKey
		{
			get;
			set;
		}

		[DefaultValue(ServerUserType.SqlServer)]
		public ServerUserType ServerUserType
		{
			get;
			set;
		}

		[DefaultValue("")]
		public string UserType
		{
			get;
			set;
		}

		/// <summary>
		/// Loads an instance from an XML string through the shared serialization manager. ToXml
		/// does the reverse.
		/// </summary>
		public static UserMetaData FromXml(string xml)
		{
			return Managers.SerializationManager.LoadObjectFromString<UserMetaData>(xml, true);
		}

		/// <summary>
		/// Serializer hook: the element is written only when the array has items. An empty or null
		/// array is omitted and reads back as the constructor's empty array.
		/// </summary>
		public bool ShouldSerializeGroupInfos()
		{
			return !ArrayUtils.IsNullOrEmpty(this.GroupInfos);
		}

		public bool ShouldSerializeGroups()
		{
			return !ArrayUtils.IsNullOrEmpty(this.Groups);
		}

		public bool ShouldSerializeRoles()
		{
			return !ArrayUtils.IsNullOrEmpty(this.Roles);
		}

		public string ToXml()
		{
			return Managers.SerializationManager.SaveObjectToString(this);
		}
	}

    [Serializable]
    public class SplunkConnection : WebConnection
    {
        /// <summary>
        /// Host, SafePassword and UserName start empty rather than null. The last two are inherited
        /// from WebConnection.
        /// </summary>
        public SplunkConnection()
        {
            Host = string.Empty;
            SafePassword = string.Empty;
            UserName = string.Empty;
        }

        [DefaultValue("")]
        public string Host { get; set; }
    }

    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class TwoFactorInfo
    {
        [DefaultValue("")]
        public string AccountName { get; set; }

        [DefaultValue("")]
        public string AlternateBackupCodesSalt { get; set; }

        [DefaultValue(AlternateTwoFactorType.None)]
        public AlternateTwoFactorType AlternateTwoFactorType { get; set; }

        [DefaultValue(TwoFactorAuthenticationType.None)]
        public TwoFactorAuthenticationType AuthenticationType { get; set; }

        [DefaultValue("")]
        public string CountryCode { get; set; }

        [DefaultValue(DuoCapability.None)]
        public DuoCapability DuoSelectedCapability { get; set; }

        [DefaultValue("")]
        public string DuoSelectedDeviceID { get; set; }

        [DefaultValue("")]
        public string DuoTrustedDevicesToken { get; set; }
        [DefaultValue("")]
        public string DuoApiHostname { get; set; }
        [DefaultValue("")]
        public string DuoIntegrationKey { get; set; }
        [DefaultValue("")]
        public string DuoSecretKey { get; set; }
        [DefaultValue("")]
        public string DuoUsername { get; set; }
        /// <summary>
        /// Nothing to save: no method chosen or configured and no Duo keys.
        /// </summary>
        [XmlIgnore]
        public bool IsEmpty => AuthenticationType == TwoFactorAuthenticationType.None && !IsConfigured
            && string.IsNullOrEmpty(DuoIntegrationKey) && string.IsNullOrEmpty(DuoSecretKey) && string.IsNullOrEmpty(DuoApiHostname);

        /// <summary>
        /// True as soon as a method is chosen, even while IsConfigured is still false.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return AuthenticationType != TwoFactorAuthenticationType.None;
            }
        }

        [DefaultValue(false)]
        public bool IsConfigured { get; set; }

        [DefaultValue(false)]
        public bool IsDuoTrustedDevices { get; set; }

        [DefaultValue(false)]
        public bool IsPreConfigured { get; set; }

        [DefaultValue(false)]
        public bool IsTwilio { get; set; }

        [DefaultValue("")]
        public string Key { get; set; }

        [DefaultValue(AzureMFAMode.Sms)]
        public AzureMFAMode MfaMode { get; set; }

        [DefaultValue("")]
        public string Phone { get; set; }

        [DefaultValue("")]
        public string PhoneExt { get; set; }

        public string[] SafeAlternateBackupCodes { get; set; }

        [DefaultValue("")]
        public string ValidationCode { get; set; }


        /// <summary>
        /// Reset sets AuthenticationType to None again, along with the other account fields.
        /// </summary>
        public TwoFactorInfo()
        {
            AuthenticationType = TwoFactorAuthenticationType.None;
            Reset();
        }

        /// <summary>
        /// Makes a shallow copy, so both backup code arrays are shared with the original. Calling
        /// SetAlternateBackupCodes on one instance leaves the other unchanged, but changing an
        /// element in place affects both.
        /// </summary>
        public TwoFactorInfo Clone()
        {
            var cloned = MemberwiseClone() as TwoFactorInfo;
            return cloned;
        }

        private string[] alternateBackupCodes;
        /// <summary>
        /// Decrypts each encrypted code once and caches the result. Later calls return the cache
        /// even if SafeAlternateBackupCodes is assigned directly, so change codes through
        /// SetAlternateBackupCodes. With no encrypted codes it returns null and tries again on the
        /// next call.
        /// </summary>
        public string[] GetAlternateBackupCodes()
        {
            if (alternateBackupCodes == null)
            {
                if (SafeAlternateBackupCodes != null)
                {
                    alternateBackupCodes = SafeAlternateBackupCodes.Select(x => Managers.EncryptionManager.DecryptBasic(x, SecretKey())).ToArray();
                }
            }

            return alternateBackupCodes;
        }

        /// <summary>
        /// Clears the account name, key, validation code, method and both configuration flags. Duo
        /// fields, phone data and backup codes are kept.
        /// </summary>
        public void Reset()
        {
            AccountName = string.Empty;
            Key = string.Empty;
            ValidationCode = string.Empty;
            AuthenticationType = TwoFactorAuthenticationType.None;
            IsConfigured = false;
            IsPreConfigured = false;
        }

        /// <summary>
        /// Keeps the plain codes in the private cache, which the XML serializer does not write, and
        /// stores an encrypted copy of each in SafeAlternateBackupCodes, which is what gets saved.
        /// A null value clears both.
        /// </summary>
        public void SetAlternateBackupCodes(string[] value)
        {
            alternateBackupCodes = value;

            if (alternateBackupCodes == null)
            {
                SafeAlternateBackupCodes = null;
            }
            else
            {
                SafeAlternateBackupCodes = alternateBackupCodes.Select(x => Managers.EncryptionManager.EncryptBasic(x, SecretKey())).ToArray();
            }
        }

        /// <summary>
        /// Only public read-write properties are written, so IsEmpty, IsAvailable and the plain
        /// code cache are left out.
        /// </summary>
        public string ToXml()
        {
            return Managers.SerializationManager.SaveObjectToString(this);
        }

        private static string SecretKey()
        {
            return "SECRET_KEY_PLACEHOLDER";
        }
    }
}
