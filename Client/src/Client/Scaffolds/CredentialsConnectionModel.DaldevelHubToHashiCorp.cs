/*
 * Exposes fields of the backing object held in cc23c438bf8fd003014b7bcac03830f33 to Cocoa bindings
 * and key-value observing, each exported as an Objective-C property under a lower-camel-case key.
 * Every property follows one pattern. The getter reads straight through to the backing object: a
 * boolean reads false and a string reads null when no backing object is attached, and a null
 * string field reads as empty. The setter writes only when the value differs, wraps the write in
 * WillChangeValue/DidChangeValue with the exported key, then calls OnPropertyChanged with the C#
 * name. Nothing is cached here, so writes made directly on the backing object raise no
 * notification from this model.
 */
using Foundation;

using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
	public partial class CredentialsConnectionModel : NSObject
	{
		/// <summary>
		/// The Export key must match, character for character, the key passed to WillChangeValue
		/// and DidChangeValue in the setter; if they diverge, observers bound to the exported key
		/// are not told of the change.
		/// </summary>
		[Export("daldevelHubUseMyAccountSettings")]
		public bool DaldevelHubUseMyAccountSettings
		{
			get
			{
				// Returns true only when a backing object exists and its flag is true; the
				// null-conditional makes a missing object read as false instead of throwing.
				return cc23c438bf8fd003014b7bcac03830f33?.DaldevelHubUseMyAccountSettings == true;
			}

			set
			{
				// Equality guard: assigning the value the field already holds fires no
				// notifications and leaves the backing object untouched.
				if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubUseMyAccountSettings != value)
				{
					// WillChangeValue must come before the write and DidChangeValue after it, so
					// KVO observers that request the prior value receive it before it is
					// overwritten.
					this.WillChangeValue("daldevelHubUseMyAccountSettings");
					cc23c438bf8fd003014b7bcac03830f33.DaldevelHubUseMyAccountSettings = value;
					this.DidChangeValue("daldevelHubUseMyAccountSettings");
					// Raised after the KVO pair with the C# property name rather than the exported
					// key, so listeners reached through OnPropertyChanged match on
					// DaldevelHubUseMyAccountSettings, not daldevelHubUseMyAccountSettings.
					OnPropertyChanged("DaldevelHubUseMyAccountSettings");
				}
			}
		}

		/// <summary>
		/// String properties here have two empty states: null means no backing object is attached,
		/// while an empty string means the object exists but this field is null or empty.
		/// </summary>
		[Export("daldevelHubUsername")]
		public string DaldevelHubUsername
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				// Maps a null field to string.Empty, so callers get a non-null string whenever a
				// backing object exists; for example, a stored null reads as "" and a stored
				// "admin" reads as "admin".
				return cc23c438bf8fd003014b7bcac03830f33.DaldevelHubUsername == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DaldevelHubUsername;
			}

			set
			{
				// The comparison uses the raw field, not the getter's normalized value: if the
				// field is null and "" is assigned, null != "" holds, so the field becomes "" and
				// all three notifications fire even though the getter returned "" before and
				// after.
				if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubUsername != value)
				{
					this.WillChangeValue("daldevelHubUsername");
					cc23c438bf8fd003014b7bcac03830f33.DaldevelHubUsername = value;
					this.DidChangeValue("daldevelHubUsername");
					OnPropertyChanged("DaldevelHubUsername");
				}
			}
		}

		/// <summary>
		/// The ID and the name below are stored as separate fields, and nothing here keeps them in
		/// step, so setting one leaves the other unchanged and notifies only its own key.
		/// </summary>
		[Export("daldevelHubVaultID")]
		public string DaldevelHubVaultID
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DaldevelHubVaultID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DaldevelHubVaultID;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubVaultID != value)
				{
					this.WillChangeValue("daldevelHubVaultID");
					cc23c438bf8fd003014b7bcac03830f33.DaldevelHubVaultID = value;
					this.DidChangeValue("daldevelHubVaultID");
					OnPropertyChanged("DaldevelHubVaultID");
				}
			}
		}

		[Export("daldevelHubVaultName")]
		public string DaldevelHubVaultName
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DaldevelHubVaultName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DaldevelHubVaultName;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DaldevelHubVaultName != value)
				{
					this.WillChangeValue("daldevelHubVaultName");
					cc23c438bf8fd003014b7bcac03830f33.DaldevelHubVaultName = value;
					this.DidChangeValue("daldevelHubVaultName");
					OnPropertyChanged("DaldevelHubVaultName");
				}
			}
		}

		/// <summary>
		/// The KVO key is "domain" while OnPropertyChanged receives "Domain", so the two
		/// notification channels use different casing for the same value.
		/// </summary>
		[Export("domain")]
		public string Domain
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.Domain == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.Domain;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.Domain != value)
				{
					this.WillChangeValue("domain");
					cc23c438bf8fd003014b7bcac03830f33.Domain = value;
					this.DidChangeValue("domain");
					OnPropertyChanged("Domain");
				}
			}
		}


        /// <summary>
        /// The exported key keeps the spelling "dPSAlwaysAskPassword", and the setter repeats it
        /// verbatim; renaming the C# property would not change the key that observers use.
        /// </summary>
        [Export("dPSAlwaysAskPassword")]
		public bool DPSAlwaysAskPassword
		{
			get
			{
				// Like every boolean here, the getter cannot tell a missing backing object from a
				// false flag: both read as false.
				return cc23c438bf8fd003014b7bcac03830f33?.DPSAlwaysAskPassword == true;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSAlwaysAskPassword != value)
				{
					this.WillChangeValue("dPSAlwaysAskPassword");
					cc23c438bf8fd003014b7bcac03830f33.DPSAlwaysAskPassword = value;
					this.DidChangeValue("dPSAlwaysAskPassword");
					OnPropertyChanged("DPSAlwaysAskPassword");
				}
			}
		}

        /// <summary>
        /// This flag and DPSAlwaysAskPassword are independent fields; the model applies no rule
        /// that one excludes the other, so both may be true at once.
        /// </summary>
        [Export("dPSAlwaysPromptWithList")]
		public bool DPSAlwaysPromptWithList
		{
			get
			{
				return cc23c438bf8fd003014b7bcac03830f33?.DPSAlwaysPromptWithList == true;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSAlwaysPromptWithList != value)
				{
					this.WillChangeValue("dPSAlwaysPromptWithList");
					cc23c438bf8fd003014b7bcac03830f33.DPSAlwaysPromptWithList = value;
					this.DidChangeValue("dPSAlwaysPromptWithList");
					OnPropertyChanged("DPSAlwaysPromptWithList");
				}
			}
		}

		/// <summary>
		/// Code that tests this value for emptiness must handle both null, meaning no backing
		/// object, and "", meaning an attached object with no thumbprint stored.
		/// </summary>
		[Export("dPSClientCertificateThumbprint")]
		public string DPSClientCertificateThumbprint
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DPSClientCertificateThumbprint == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DPSClientCertificateThumbprint;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSClientCertificateThumbprint != value)
				{
					this.WillChangeValue("dPSClientCertificateThumbprint");
					cc23c438bf8fd003014b7bcac03830f33.DPSClientCertificateThumbprint = value;
					this.DidChangeValue("dPSClientCertificateThumbprint");
					OnPropertyChanged("DPSClientCertificateThumbprint");
				}
			}
		}

		/// <summary>
		/// Changing the ID fires notifications only for "dPSCredentialId", so observers of
		/// DPSCredentialName see nothing until that property is set as well.
		/// </summary>
		[Export("dPSCredentialId")]
		public string DPSCredentialId
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DPSCredentialId == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DPSCredentialId;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSCredentialId != value)
				{
					this.WillChangeValue("dPSCredentialId");
					cc23c438bf8fd003014b7bcac03830f33.DPSCredentialId = value;
					this.DidChangeValue("dPSCredentialId");
					OnPropertyChanged("DPSCredentialId");
				}
			}
		}

		[Export("dPSCredentialName")]
		public string DPSCredentialName
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DPSCredentialName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DPSCredentialName;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSCredentialName != value)
				{
					this.WillChangeValue("dPSCredentialName");
					cc23c438bf8fd003014b7bcac03830f33.DPSCredentialName = value;
					this.DidChangeValue("dPSCredentialName");
					OnPropertyChanged("DPSCredentialName");
				}
			}
		}

		/// <summary>
		/// The exported key starts with lowercase "dpsPam", unlike the "dPS" keys around it, and
		/// the setter's KVO calls must use that same casing for notifications to reach observers of
		/// this key.
		/// </summary>
		[Export("dpsPamCredentialID")]
		public string DpsPamCredentialID
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DpsPamCredentialID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DpsPamCredentialID;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DpsPamCredentialID != value)
				{
					this.WillChangeValue("dpsPamCredentialID");
					cc23c438bf8fd003014b7bcac03830f33.DpsPamCredentialID = value;
					this.DidChangeValue("dpsPamCredentialID");
					OnPropertyChanged("DpsPamCredentialID");
				}
			}
		}

		[Export("dpsPamCredentialName")]
		public string DpsPamCredentialName
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DpsPamCredentialName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DpsPamCredentialName;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DpsPamCredentialName != value)
				{
					this.WillChangeValue("dpsPamCredentialName");
					cc23c438bf8fd003014b7bcac03830f33.DpsPamCredentialName = value;
					this.DidChangeValue("dpsPamCredentialName");
					OnPropertyChanged("DpsPamCredentialName");
				}
			}
		}

        [Export("dpsPamServer")]
		public string DpsPamServer
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DpsPamServer == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DpsPamServer;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DpsPamServer != value)
				{
					this.WillChangeValue("dpsPamServer");
					cc23c438bf8fd003014b7bcac03830f33.DpsPamServer = value;
					this.DidChangeValue("dpsPamServer");
					OnPropertyChanged("DpsPamServer");
				}
			}
		}

        /// <summary>
        /// The getter returns the stored string itself, or "" when the field is null, so anything
        /// bound to this key receives the value exactly as the backing object holds it.
        /// </summary>
        [Export("dPSPassword")]
		public string DPSPassword
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DPSPassword == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DPSPassword;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSPassword != value)
				{
					this.WillChangeValue("dPSPassword");
					cc23c438bf8fd003014b7bcac03830f33.DPSPassword = value;
					this.DidChangeValue("dPSPassword");
					OnPropertyChanged("DPSPassword");
				}
			}
		}

		[Export("dPSRepositoryID")]
		public string DPSRepositoryID
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DPSRepositoryID == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DPSRepositoryID;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSRepositoryID != value)
				{
					this.WillChangeValue("dPSRepositoryID");
					cc23c438bf8fd003014b7bcac03830f33.DPSRepositoryID = value;
					this.DidChangeValue("dPSRepositoryID");
					OnPropertyChanged("DPSRepositoryID");
				}
			}
		}

		[Export("dPSRepositoryName")]
		public string DPSRepositoryName
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DPSRepositoryName == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DPSRepositoryName;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSRepositoryName != value)
				{
					this.WillChangeValue("dPSRepositoryName");
					cc23c438bf8fd003014b7bcac03830f33.DPSRepositoryName = value;
					this.DidChangeValue("dPSRepositoryName");
					OnPropertyChanged("DPSRepositoryName");
				}
			}
		}

        [Export("dPSSafePassword")]
		public string DPSSafePassword
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DPSSafePassword == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DPSSafePassword;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSSafePassword != value)
				{
					this.WillChangeValue("dPSSafePassword");
					cc23c438bf8fd003014b7bcac03830f33.DPSSafePassword = value;
					this.DidChangeValue("dPSSafePassword");
					OnPropertyChanged("DPSSafePassword");
				}
			}
		}

		/// <summary>
		/// DPSServer and DpsPamServer are distinct fields with distinct keys ("dPSServer" and
		/// "dpsPamServer"); writing one never touches the other.
		/// </summary>
		[Export("dPSServer")]
		public string DPSServer
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DPSServer == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DPSServer;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSServer != value)
				{
					this.WillChangeValue("dPSServer");
					cc23c438bf8fd003014b7bcac03830f33.DPSServer = value;
					this.DidChangeValue("dPSServer");
					OnPropertyChanged("DPSServer");
				}
			}
		}

        /// <summary>
        /// This flag and DPSUseWindowsAuthentication are separate booleans on the backing object,
        /// and this model does not make them mutually exclusive.
        /// </summary>
        [Export("dPSUseAzureADAuthentication")]
		public bool DPSUseAzureADAuthentication
		{
			get
			{
				return cc23c438bf8fd003014b7bcac03830f33?.DPSUseAzureADAuthentication == true;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSUseAzureADAuthentication != value)
				{
					this.WillChangeValue("dPSUseAzureADAuthentication");
					cc23c438bf8fd003014b7bcac03830f33.DPSUseAzureADAuthentication = value;
					this.DidChangeValue("dPSUseAzureADAuthentication");
					OnPropertyChanged("DPSUseAzureADAuthentication");
				}
			}
		}

        /// <summary>
        /// Returns false when no backing object is attached, so a binding reads this option as off
        /// before any object has been set.
        /// </summary>
        [Export("dPSUseMyAccountSettings")]
		public bool DPSUseMyAccountSettings
		{
			get
			{
				return cc23c438bf8fd003014b7bcac03830f33?.DPSUseMyAccountSettings == true;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSUseMyAccountSettings != value)
				{
					this.WillChangeValue("dPSUseMyAccountSettings");
					cc23c438bf8fd003014b7bcac03830f33.DPSUseMyAccountSettings = value;
					this.DidChangeValue("dPSUseMyAccountSettings");
					OnPropertyChanged("DPSUseMyAccountSettings");
				}
			}
		}

		[Export("dPSUsername")]
		public string DPSUsername
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.DPSUsername == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.DPSUsername;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSUsername != value)
				{
					this.WillChangeValue("dPSUsername");
					cc23c438bf8fd003014b7bcac03830f33.DPSUsername = value;
					this.DidChangeValue("dPSUsername");
					OnPropertyChanged("DPSUsername");
				}
			}
		}

        [Export("dPSUseWindowsAuthentication")]
		public bool DPSUseWindowsAuthentication
		{
			get
			{
				return cc23c438bf8fd003014b7bcac03830f33?.DPSUseWindowsAuthentication == true;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.DPSUseWindowsAuthentication != value)
				{
					this.WillChangeValue("dPSUseWindowsAuthentication");
					cc23c438bf8fd003014b7bcac03830f33.DPSUseWindowsAuthentication = value;
					this.DidChangeValue("dPSUseWindowsAuthentication");
					OnPropertyChanged("DPSUseWindowsAuthentication");
				}
			}
		}
		
        /// <summary>
        /// The same pattern repeats for the next group of properties; each setter notifies only its
        /// own key, so anything that depends on several of these values must observe each key
        /// separately.
        /// </summary>
        [Export("hashiCorpVaultAlwaysAskPassword")]
		public bool HashiCorpVaultAlwaysAskPassword
		{
			get
			{
				return cc23c438bf8fd003014b7bcac03830f33?.HashiCorpVaultAlwaysAskPassword == true;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultAlwaysAskPassword != value)
				{
					this.WillChangeValue("hashiCorpVaultAlwaysAskPassword");
					cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultAlwaysAskPassword = value;
					this.DidChangeValue("hashiCorpVaultAlwaysAskPassword");
					OnPropertyChanged("HashiCorpVaultAlwaysAskPassword");
				}
			}
		}

        [Export("hashiCorpVaultAlwaysPromptWithList")]
		public bool HashiCorpVaultAlwaysPromptWithList
		{
			get
			{
				return cc23c438bf8fd003014b7bcac03830f33?.HashiCorpVaultAlwaysPromptWithList == true;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultAlwaysPromptWithList != value)
				{
					this.WillChangeValue("hashiCorpVaultAlwaysPromptWithList");
					cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultAlwaysPromptWithList = value;
					this.DidChangeValue("hashiCorpVaultAlwaysPromptWithList");
					OnPropertyChanged("HashiCorpVaultAlwaysPromptWithList");
				}
			}
		}

		/// <summary>
		/// Returns null with no backing object and "" for a null mount point; the value is stored
		/// exactly as given, with no trimming or path normalization here.
		/// </summary>
		[Export("hashiCorpVaultMountPoint")]
		public string HashiCorpVaultMountPoint
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultMountPoint == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultMountPoint;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultMountPoint != value)
				{
					this.WillChangeValue("hashiCorpVaultMountPoint");
					cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultMountPoint = value;
					this.DidChangeValue("hashiCorpVaultMountPoint");
					OnPropertyChanged("HashiCorpVaultMountPoint");
				}
			}
		}

		[Export("hashiCorpVaultPassword")]
		public string HashiCorpVaultPassword
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultPassword == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultPassword;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultPassword != value)
				{
					this.WillChangeValue("hashiCorpVaultPassword");
					cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultPassword = value;
					this.DidChangeValue("hashiCorpVaultPassword");
					OnPropertyChanged("HashiCorpVaultPassword");
				}
			}
		}


        /// <summary>
        /// No joining with the mount point above happens here; each part of the path is its own
        /// field with its own key and its own notifications.
        /// </summary>
        [Export("hashiCorpVaultSecretPath")]
		public string HashiCorpVaultSecretPath
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultSecretPath == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultSecretPath;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultSecretPath != value)
				{
					this.WillChangeValue("hashiCorpVaultSecretPath");
					cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultSecretPath = value;
					this.DidChangeValue("hashiCorpVaultSecretPath");
					OnPropertyChanged("HashiCorpVaultSecretPath");
				}
			}
		}


        /// <summary>
        /// As with the other setters, assigning the same server string twice fires notifications
        /// only the first time, because the second write fails the equality guard.
        /// </summary>
        [Export("hashiCorpVaultServer")]
		public string HashiCorpVaultServer
		{
			get
			{
				if (cc23c438bf8fd003014b7bcac03830f33 == null)
					return null;

				return cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultServer == null ? string.Empty : cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultServer;
			}

			set
			{
				if (cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultServer != value)
				{
					this.WillChangeValue("hashiCorpVaultServer");
					cc23c438bf8fd003014b7bcac03830f33.HashiCorpVaultServer = value;
					this.DidChangeValue("hashiCorpVaultServer");
					OnPropertyChanged("HashiCorpVaultServer");
				}
			}
		}
	}
}
