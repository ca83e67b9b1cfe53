/*
 * Holds one user's credentials and options for several services tied to a data source, and is
 * written out by XmlSerializer and by Json.NET through ToJSON. Each secret has a plain-text
 * property that encrypts into a paired Safe* string on set and decrypts from it on get, always
 * with the salt from GetSalt, so the Safe* string carries the stored form. The *Specified
 * properties and the DefaultValue attributes decide which members XmlSerializer writes. PMProToken
 * entries live in one private list, reached either directly as a List or as an array copy for
 * serialization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.Utils;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
	[Serializable]
	[XmlSerializerAssembly("Core.XmlSerializers")]
	public partial class DataSourceUserSettings
	{
		public DataSourceUserSettings()
		{
			// These values match the DefaultValue attributes. XmlSerializer omits a member whose
			// value equals its DefaultValue, so on read the constructor is what restores it.
			this.PleasantPasswordServerWebUrl = string.Empty;
			this.PleasantPasswordServerPort = new decimal(10001);
			this.PleasantPasswordServerUserName = string.Empty;
			// Empty assignments to the plain-text secret setters store string.Empty in each Safe*
			// backing string, so after construction none of them is null.
			this.PleasantPasswordServerPassword = string.Empty;
			this.SecretServerUsername = string.Empty;
			this.AuthAnvilPasswordServerPassword = string.Empty;
			this.AuthAnvilPasswordServerUsername = string.Empty;
			this.AuthAnvilPasswordServerPrivateVaultKey = string.Empty;
			this.AuthAnvilPasswordServerOrganizationID = 1;
			this.AuthAnvilPasswordServerListMode = AuthAnvilPasswordServerListMode.Public;
			// -1 means no user id; IsEmpty counts any value above -1, including 0, as set.
			this.PassPortalUserId = -1;
			this.CyberArkAimUsername = string.Empty;
			this.CyberArkUsername = string.Empty;
			this.CyberArkPassword = string.Empty;
			this.TeamPassApiKey = string.Empty;
			this.GoogleDriveUsername = string.Empty;
			this.GoogleDriveSafeRefreshToken = string.Empty;
			this.GoogleCloudUsername = string.Empty;
			this.GoogleCloudSafeRefreshToken = string.Empty;
			this.BoxNetUsername = string.Empty;
			this.BoxNetPassword = string.Empty;
			this.PasswordstateCredentialMode = CredentialMode.Default;
			this.PasswordstateUsername = string.Empty;
			this.PasswordstateDomain = string.Empty;
			this.PasswordstatePassword = string.Empty;
			this.PasswordstateCredentialID = string.Empty;
		}

		/// <summary>
		/// MemberwiseClone copies fields shallowly, so the clone and the original share the same
		/// pmproTokenList instance. Adding or clearing tokens through either one shows in both.
		/// </summary>
		public DataSourceUserSettings Clone()
		{
			DataSourceUserSettings result;
			if ((result = (base.MemberwiseClone() as DataSourceUserSettings)) == null)
			{
				return null;
			}
			return result;
		}

		/// <summary>
		/// XmlSerializer reads a XxxSpecified property to decide whether to write Xxx. The getter
		/// delegates to IsCyberArkPasswordSpecified, and the empty setter discards whatever the
		/// serializer assigns on read.
		/// </summary>
		[XmlIgnore]
		public bool CyberArkPasswordSpecified
		{
			get
			{
				return this.IsCyberArkPasswordSpecified();
			}
			set
			{
			}
		}

		/// <summary>
		/// Delegates to IsPasswordstatePasswordSpecified; assignments are ignored.
		/// </summary>
		[XmlIgnore]
		public bool PasswordstatePasswordSpecified
		{
			get
			{
				return this.IsPasswordstatePasswordSpecified();
			}
			set
			{
			}
		}

		/// <summary>
		/// True only when the token list has at least one entry, so an empty list produces no
		/// PMProTokenArray element.
		/// </summary>
		[XmlIgnore]
		public bool PMProTokenArraySpecified
		{
			get
			{
				return this.IsPMProTokenArraySpecified();
			}
			set
			{
			}
		}

		/// <summary>
		/// Delegates to IsTeamPassApiKeySpecified; assignments are ignored.
		/// </summary>
		[XmlIgnore]
		public bool TeamPassApiKeySpecified
		{
			get
			{
				return this.IsTeamPassApiKeySpecified();
			}
			set
			{
			}
		}

		[DefaultValue(AuthAnvilPasswordServerListMode.Public)]
		public AuthAnvilPasswordServerListMode AuthAnvilPasswordServerListMode { get; set; }

		[DefaultValue(1)]
		public int AuthAnvilPasswordServerOrganizationID { get; set; }

		/// <summary>
		/// Null or empty input stores an empty Safe string instead of encrypting, and reads decrypt
		/// only a non-empty Safe string. Both serializers ignore this property, so only
		/// SafeAuthAnvilPasswordServerPassword is persisted.
		/// </summary>
		[XmlIgnore]
		[JsonIgnore]
		public string AuthAnvilPasswordServerPassword
		{
			get
			{
				if (!string.IsNullOrEmpty(this.SafeAuthAnvilPasswordServerPassword))
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafeAuthAnvilPasswordServerPassword, DataSourceUserSettings.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.SafeAuthAnvilPasswordServerPassword = Managers.EncryptionManager.EncryptBasic(value, DataSourceUserSettings.GetSalt());
				}
				else
				{
					this.SafeAuthAnvilPasswordServerPassword = string.Empty;
				}
			}
		}

		/// <summary>
		/// Same encrypt-on-set and decrypt-on-get pattern, backed by
		/// SafeAuthAnvilPasswordServerPrivateVaultKey; both serializers skip it.
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public string AuthAnvilPasswordServerPrivateVaultKey
		{
			get
			{
				if (!string.IsNullOrEmpty(this.SafeAuthAnvilPasswordServerPrivateVaultKey))
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafeAuthAnvilPasswordServerPrivateVaultKey, DataSourceUserSettings.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.SafeAuthAnvilPasswordServerPrivateVaultKey = Managers.EncryptionManager.EncryptBasic(value, DataSourceUserSettings.GetSalt());
				}
				else
				{
					this.SafeAuthAnvilPasswordServerPrivateVaultKey = string.Empty;
				}
			}
		}

		[DefaultValue("")]
		public string AuthAnvilPasswordServerUsername { get; set; }

		/// <summary>
		/// Excluded from XML only; BoxNetSafePassword carries the encrypted value there.
		/// </summary>
		[XmlIgnore]
		public string BoxNetPassword
		{
			get
			{
				if (!string.IsNullOrEmpty(this.BoxNetSafePassword))
				{
					return Managers.EncryptionManager.DecryptBasic(this.BoxNetSafePassword, DataSourceUserSettings.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.BoxNetSafePassword = Managers.EncryptionManager.EncryptBasic(value, DataSourceUserSettings.GetSalt());
				}
				else
				{
					this.BoxNetSafePassword = string.Empty;
				}
			}
		}

		[DefaultValue("")]
		public string BoxNetSafePassword { get; set; }

		[DefaultValue("")]
		public string BoxNetUsername { get; set; }

		[DefaultValue("")]
		public string CyberArkAimUsername { get; set; }

		/// <summary>
		/// This property is not XmlIgnored, but CyberArkPasswordSpecified is false, so
		/// XmlSerializer skips it on write and the value travels as SafeCyberArkPassword.
		/// </summary>
		[DefaultValue("")]
		public string CyberArkPassword
		{
			get
			{
				if (!string.IsNullOrEmpty(this.SafeCyberArkPassword))
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafeCyberArkPassword, DataSourceUserSettings.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.SafeCyberArkPassword = Managers.EncryptionManager.EncryptBasic(value, DataSourceUserSettings.GetSalt());
				}
				else
				{
					this.SafeCyberArkPassword = string.Empty;
				}
			}
		}

		[DefaultValue("")]
		public string CyberArkUsername { get; set; }

		/// <summary>
		/// Excluded from XML; GoogleCloudSafeRefreshToken holds the encrypted form.
		/// </summary>
		[XmlIgnore]
		public string GoogleCloudRefreshToken
		{
			get
			{
				if (!string.IsNullOrEmpty(this.GoogleCloudSafeRefreshToken))
				{
					return Managers.EncryptionManager.DecryptBasic(this.GoogleCloudSafeRefreshToken, DataSourceUserSettings.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.GoogleCloudSafeRefreshToken = Managers.EncryptionManager.EncryptBasic(value, DataSourceUserSettings.GetSalt());
				}
				else
				{
					this.GoogleCloudSafeRefreshToken = string.Empty;
				}
			}
		}

		[DefaultValue("")]
		public string GoogleCloudSafeRefreshToken { get; set; }

		[DefaultValue("")]
		public string GoogleCloudUsername { get; set; }

		/// <summary>
		/// Excluded from XML; GoogleDriveSafeRefreshToken holds the encrypted form.
		/// </summary>
		[XmlIgnore]
		public string GoogleDriveRefreshToken
		{
			get
			{
				if (!string.IsNullOrEmpty(this.GoogleDriveSafeRefreshToken))
				{
					return Managers.EncryptionManager.DecryptBasic(this.GoogleDriveSafeRefreshToken, DataSourceUserSettings.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.GoogleDriveSafeRefreshToken = Managers.EncryptionManager.EncryptBasic(value, DataSourceUserSettings.GetSalt());
				}
				else
				{
					this.GoogleDriveSafeRefreshToken = string.Empty;
				}
			}
		}

		[DefaultValue("")]
		public string GoogleDriveSafeRefreshToken { get; set; }

		[DefaultValue("")]
		public string GoogleDriveUsername { get; set; }

		public bool IsEmpty
		{
			get
			{
				// This is true only when none of the listed members is set. For example, a
				// PassPortalUserId of 0 or a single PMProToken makes it false. The Passwordstate,
				// Google, BoxNet and AuthAnvil secret members are not checked, and reading
				// CyberArkPassword here runs a decryption.
				return !(!string.IsNullOrEmpty(this.AuthAnvilPasswordServerUsername) || !string.IsNullOrEmpty(this.PleasantPasswordServerUserName) || !string.IsNullOrEmpty(this.PleasantPasswordServerWebUrl) || this.PassPortalUserId > -1 || this.PMProTokenList.Count > 0 || !string.IsNullOrEmpty(this.SecretServerUsername) || !string.IsNullOrEmpty(this.TeamPassApiKey) || !string.IsNullOrEmpty(this.CyberArkAimUsername) || !string.IsNullOrEmpty(this.CyberArkUsername) || !string.IsNullOrEmpty(this.CyberArkPassword));
			}
		}

		[DefaultValue(-1)]
		public int PassPortalUserId { get; set; }

		[DefaultValue("")]
		public string PasswordstateCredentialID { get; set; }

		[DefaultValue(CredentialMode.Default)]
		public CredentialMode PasswordstateCredentialMode { get; set; }

		[DefaultValue("")]
		public string PasswordstateDomain { get; set; }

		/// <summary>
		/// Like CyberArkPassword, it stays out of XML because its Specified property is false, and
		/// SafePasswordstatePassword is stored in its place.
		/// </summary>
		[DefaultValue("")]
		public string PasswordstatePassword
		{
			get
			{
				if (!string.IsNullOrEmpty(this.SafePasswordstatePassword))
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafePasswordstatePassword, DataSourceUserSettings.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.SafePasswordstatePassword = Managers.EncryptionManager.EncryptBasic(value, DataSourceUserSettings.GetSalt());
				}
				else
				{
					this.SafePasswordstatePassword = string.Empty;
				}
			}
		}

		[DefaultValue("")]
		public string PasswordstateUsername { get; set; }

		[XmlIgnore]
		[JsonIgnore]
		public string PleasantPasswordServerPassword
		{
			get
			{
				if (!string.IsNullOrEmpty(this.SafePleasantPasswordServerPassword))
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafePleasantPasswordServerPassword, DataSourceUserSettings.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.SafePleasantPasswordServerPassword = Managers.EncryptionManager.EncryptBasic(value, DataSourceUserSettings.GetSalt());
				}
				else
				{
					this.SafePleasantPasswordServerPassword = string.Empty;
				}
			}
		}

		/// <summary>
		/// Kept as decimal; the constructor assigns the same 10001 so an omitted element reads back
		/// unchanged.
		/// </summary>
		[DefaultValue(10001)]
		public decimal PleasantPasswordServerPort { get; set; }

		[DefaultValue("")]
		public string PleasantPasswordServerUserName { get; set; }

		[DefaultValue("")]
		public string PleasantPasswordServerWebUrl { get; set; }

		/// <summary>
		/// The getter returns a new array on every call, so editing that array leaves the list
		/// untouched. The setter clears the list and copies in the given tokens, and null leaves
		/// the list empty.
		/// </summary>
		public PMProToken[] PMProTokenArray
		{
			get
			{
				return this.PMProTokenList.ToArray();
			}
			set
			{
				this.PMProTokenList.Clear();
				if (value != null)
				{
					this.PMProTokenList.AddRange(value);
				}
			}
		}

		/// <summary>
		/// The live list behind PMProTokenArray; both serializers skip it and persist the array
		/// form instead.
		/// </summary>
		[JsonIgnore]
		[XmlIgnore]
		public List<PMProToken> PMProTokenList
		{
			get
			{
				return this.pmproTokenList;
			}
		}

		[DefaultValue("")]
		public string SafeAuthAnvilPasswordServerPassword { get; set; }

		[DefaultValue("")]
		public string SafeAuthAnvilPasswordServerPrivateVaultKey { get; set; }

		[DefaultValue("")]
		public string SafeCyberArkPassword { get; set; }

		[DefaultValue("")]
		public string SafePasswordstatePassword { get; set; }

		[DefaultValue("")]
		public string SafePleasantPasswordServerPassword { get; set; }

		[DefaultValue("")]
		public string SafeTeamPassApiKey { get; set; }

		[DefaultValue("")]
		public string SecretServerUsername { get; set; }

		/// <summary>
		/// Encrypts into SafeTeamPassApiKey. Because TeamPassApiKeySpecified is false,
		/// XmlSerializer writes only the Safe form.
		/// </summary>
		public string TeamPassApiKey
		{
			get
			{
				if (!string.IsNullOrEmpty(this.SafeTeamPassApiKey))
				{
					return Managers.EncryptionManager.DecryptBasic(this.SafeTeamPassApiKey, DataSourceUserSettings.GetSalt());
				}
				return string.Empty;
			}
			set
			{
				if (!string.IsNullOrEmpty(value))
				{
					this.SafeTeamPassApiKey = Managers.EncryptionManager.EncryptBasic(value, DataSourceUserSettings.GetSalt());
				}
				else
				{
					this.SafeTeamPassApiKey = string.Empty;
				}
			}
		}

		/// <summary>
		/// Always false, so XmlSerializer never writes CyberArkPassword.
		/// </summary>
		public bool IsCyberArkPasswordSpecified()
		{
			return false;
		}

		public bool IsPasswordstatePasswordSpecified()
		{
			return false;
		}

		public bool IsPMProTokenArraySpecified()
		{
			// Builds an array copy of the list just to test whether it holds anything.
			return !ArrayUtils.IsNullOrEmpty(this.PMProTokenArray);
		}

		public bool IsTeamPassApiKeySpecified()
		{
			return false;
		}

		/// <summary>
		/// The JSON form, with the [JsonIgnore] members left out.
		/// </summary>
		public string ToJSON()
		{
			return Newtonsoft.Json.JsonConvert.SerializeObject(this);
		}

		/// <summary>
		/// Fixed salt passed to every EncryptBasic and DecryptBasic call in this class.
		/// </summary>
		private static string GetSalt()
		{
			return "DATA_SOURCE_USER_SETTINGS_SALT_PLACEHOLDER";
		}

		private readonly List<PMProToken> pmproTokenList = new List<PMProToken>();
	}
}
