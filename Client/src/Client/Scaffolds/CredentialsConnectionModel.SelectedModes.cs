using System;
using AppKit;
using Foundation;
using System.Runtime;
using Client.ViewControllers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.MMTabBar.Mac;
using RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Plugin;

namespace Client.Scaffolds
{
	public partial class CredentialsConnectionModel : NSObject
	{
		/// <summary>
		/// Possible PassPortal host mode
		/// </summary>
		[Export("passPortalHostMode")]
		public EnumValueModel PassPortalHostMode
		{
			set
			{
				// WillChangeValue and DidChangeValue must bracket the store and use the exact key
				// given to Export. Bindings observing "passPortalHostMode" refresh only when these
				// strings match.
				WillChangeValue("passPortalHostMode");
				// A null choice, or an integer that is not a defined member of the enum, falls
				// back to the member with value 0. This keeps an unknown popup tag from being
				// stored as a mode.
				if (value != null && Enum.IsDefined(typeof(PassPortalHostMode), value.Value))
				{
					cc23c438bf8fd003014b7bcac03830f33.PassPortalHostMode = (PassPortalHostMode)value.Value;
				}
				else
				{
					// The literal 0 converts implicitly to any enum type, which is why no cast is
					// needed here or in the matching setters below.
					cc23c438bf8fd003014b7bcac03830f33.PassPortalHostMode = 0;
				}
				// This is sent even when the fallback ran, so the screen re-reads the stored value
				// and shows the first option instead of the rejected one.
				DidChangeValue("passPortalHostMode");
			}
		}

		/// <summary>
		/// Possible way to sort a password list.
		/// </summary>
		[Export("passwordListSortPriority")]
		public EnumValueModel PasswordListSortPriority
		{
			get { return AvailablePasswordListSortPriority.ToManagedArray<EnumValueModel>().FirstOrDefault(IsActivePasswordListSortPriority); }
			set
			{
				WillChangeValue("passwordListSortPriority");
				// As with the host mode, a null or undefined value stores the member with value 0.
				if (value != null && Enum.IsDefined(typeof(PasswordListSortPriority), value.Value))
				{
					cc23c438bf8fd003014b7bcac03830f33.PasswordListSortPriority = (PasswordListSortPriority)value.Value;
				}
				else
				{
					cc23c438bf8fd003014b7bcac03830f33.PasswordListSortPriority = 0;
				}
				DidChangeValue("passwordListSortPriority");
			}
		}

		/// <summary>
		/// Possible Passwordstate API mode
		/// </summary>
		/// <value>The password stateAPI mode.</value>
		[Export("passwordstateApiMode")]
		public EnumValueModel PasswordstateApiMode
		{
			get { return AvailablePasswordStateApiModes.ToManagedArray<EnumValueModel>().FirstOrDefault(IsActivePasswordstateApiMode); }
			set
			{
				WillChangeValue("passwordstateApiMode");
				if (value != null && Enum.IsDefined(typeof(PasswordStateApiMode), value.Value))
				{
					cc23c438bf8fd003014b7bcac03830f33.PasswordstateAPIMode = (PasswordStateApiMode)value.Value;
				}
				else
				{
					cc23c438bf8fd003014b7bcac03830f33.PasswordstateAPIMode = 0;
				}
				DidChangeValue("passwordstateApiMode");
			}
		}

		/// <summary>
		/// PleasantPassword Server Port
		/// </summary>
		[Export("pleasantPasswordServerPort")]
		public int PleasantPasswordServerPort
		{
			get
			{
				// The stored value is cast so the exported property keeps the int type the binding
				// reads.
				return (int)cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerPort;
			}

			set
			{
				WillChangeValue("pleasantPasswordServerPort");
				// The port is stored as given, with no range check, so zero or negative input is
				// kept as is.
				cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerPort = value;
				DidChangeValue("pleasantPasswordServerPort");
			}
		}

		/// <summary>
		/// Possible PleasantPassword credentials search mode
		/// </summary>
		[Export("pleasantPasswordServerCredentialSearchMode")]
		public EnumValueModel PleasantPasswordServerCredentialSearchMode
		{
			set
			{
				WillChangeValue("pleasantPasswordServerCredentialSearchMode");
				if (value != null && Enum.IsDefined(typeof(PleasantPasswordServerCredentialSearchMode), value.Value))
				{
					cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialSearchMode = (PleasantPasswordServerCredentialSearchMode)value.Value;
				}
				else
				{
					cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialSearchMode = 0;
				}

				DidChangeValue("pleasantPasswordServerCredentialSearchMode");
			}
		}

        /// <summary>
        /// Selected PMPro Authentification token.
        /// </summary>
        [Export("pMProTokenModel")]
        public PMProTokenModel PMProTokenModel
        {
            set
            {
                WillChangeValue("pMProTokenModel");

                // Only the token string is kept; the model object itself is not stored. This is
                // why IsActivePMProToken compares token text instead of references.
                if (value != null)
                {
                    PMProAuthToken = value.Token;
                }
                else
                {
                    // A null selection clears the token to an empty string rather than to null.
                    PMProAuthToken = String.Empty;
                }       
                // Observers of the model key are notified here. The token itself is set through
                // the PMProAuthToken accessor.
                DidChangeValue("pMProTokenModel");
            }
        }

        /// <summary>
        /// Secret Server credential mode
        /// </summary>
        [Export("secretServerCredentialMode")]
        public EnumValueModel SecretServerCredentialModeValue
        {
            set
            {
                // The key is "secretServerCredentialMode", which matches the Export name rather
                // than the C# name SecretServerCredentialModeValue. Bindings only see the exported
                // name.
                WillChangeValue("secretServerCredentialMode");

                if (value != null && Enum.IsDefined(typeof(SecretServerCredentialMode), value.Value))
                {
                    cc23c438bf8fd003014b7bcac03830f33.SecretServerCredentialMode = (SecretServerCredentialMode)value.Value;
                }
                else
                {
                    cc23c438bf8fd003014b7bcac03830f33.SecretServerCredentialMode = 0;
                }

                DidChangeValue("secretServerCredentialMode");
            }
        }

        /// <summary>
        /// Selected KeePass Method (KeePass Direct or KeeAgent ssh agent)
        /// </summary>
        [Export("selectedKeePassMethod")]
        public EnumValueModel SelectedKeePassMethod
        {
            set
            {
                WillChangeValue("selectedKeePassMethod");

                if (value != null && Enum.IsDefined(typeof(KeePassMethod), value.Value))
                {
                    cc23c438bf8fd003014b7bcac03830f33.KeePassMethod = (KeePassMethod)value.Value;
                }
                else
                {
                    cc23c438bf8fd003014b7bcac03830f33.KeePassMethod = 0;
                }

                DidChangeValue("selectedKeePassMethod");
            }
        }

        /// <summary>
        /// Selected KeePass mode
        /// </summary>
        [Export("selectedKeePassMode")]
        public EnumValueModel SelectedKeePassMode
        {
            set
            {
                WillChangeValue("selectedKeePassMode");

                if (value != null && Enum.IsDefined(typeof(KeePassMode), value.Value))
                {
                    cc23c438bf8fd003014b7bcac03830f33.KeePassMode = (KeePassMode)value.Value;
                }
                else
                {
                    cc23c438bf8fd003014b7bcac03830f33.KeePassMode = 0;
                }

                DidChangeValue("selectedKeePassMode");
            }
        }

        /// <summary>
        /// Selected KeePass Name Filtering Mode
        /// </summary>
        [Export("selectedKeePassNameFilteringMode")]
        EnumValueModel SelectedKeePassNameFilteringMode
        {
            set
            {
                // This property is not public in C#, but Export still registers it with the
                // Objective-C runtime, so bindings can set it through the key below.
                WillChangeValue("selectedKeePassNameFilteringMode");

                if (value != null && Enum.IsDefined(typeof(KeePassNameFilteringMode), value.Value))
                {
                    cc23c438bf8fd003014b7bcac03830f33.KeePassNameFilteringMode = (KeePassNameFilteringMode)value.Value;
                }
                else
                {
                    cc23c438bf8fd003014b7bcac03830f33.KeePassNameFilteringMode = 0;
                }

                DidChangeValue("selectedKeePassNameFilteringMode");
            }
        }

        /// <summary>
        /// Selected KeePass Case Sensitive option
        /// </summary>
        [Export("selectedKeePassCaseSensitive")]
        EnumValueModel SelectedKeePassCaseSensitive
        {
            set
            {
                WillChangeValue("selectedKeePassCaseSensitive");

                // The choice is validated against DefaultBoolean; null or undefined values store
                // the member with value 0.
                if (value != null && Enum.IsDefined(typeof(DefaultBoolean), value.Value))
                {
                    cc23c438bf8fd003014b7bcac03830f33.KeePassNameFilteringCaseSensitive = (DefaultBoolean)value.Value;
                }
                else
                {
                    cc23c438bf8fd003014b7bcac03830f33.KeePassNameFilteringCaseSensitive = 0;
                }

                DidChangeValue("selectedKeePassCaseSensitive");
            }
        }

        /// <summary>
        /// Key paths for values affecting is cyber ark API version 10.
        /// </summary>
        /// <returns>The key paths affecting is cyber ark API version 10.</returns>
        [Export("keyPathsForValuesAffectingIsCyberArkApiVersion10")]
		public static NSSet KeyPathForValuesAffectingIsCyberArkApiVersion10()
		{
			// Cocoa looks up the class method keyPathsForValuesAffecting<Key> by its exported
			// name, so observers of isCyberArkApiVersion10 are told to re-read it whenever
			// cyberarkApiVersion changes. If either exported string is renamed, the dependent
			// value stops refreshing without any error.
			return new NSSet("cyberarkApiVersion");
		}

        /// <summary>
        /// Sets 1Password connection mode
        /// </summary>
        /// <param name="type">Connection type</param>
        public void SetOnePasswordMode(OnePasswordModeType type)
        {
            // This is a method rather than a property setter, so the "onePasswordMode" key is
            // bracketed by hand. Unlike the setters above, the enum value is stored as given,
            // without an IsDefined check.
            WillChangeValue("onePasswordMode");
            cc23c438bf8fd003014b7bcac03830f33.OnePasswordMode = type;
            DidChangeValue("onePasswordMode");
        }

        #region IsActive Calculated Properties

        /// <summary>
        /// Gets a value indicating whether this instance is active bitwarden host mode.
        /// </summary>
        /// <value><c>true</c> if this instance is active bitwarden host mode; otherwise, <c>false</c>.</value>
        bool IsActiveBitwardenHostMode(EnumValueModel value)
		{
			// Each IsActive helper compares the choice's integer against the stored enum cast to
			// int. For example, a choice with Value 2 is active when the stored setting is the
			// member whose value is 2. A null argument throws NullReferenceException.
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.BitwardenHostMode;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active cipher file type.
		/// </summary>
		/// <value><c>true</c> if this instance is active cipher file type; otherwise, <c>false</c>.</value>
		bool IsActiveCipherFileType(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.PrivateKeyType;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active cyber ark aim certificate mode.
		/// </summary>
		/// <value><c>true</c> if this instance is active cyber ark aim certificate mode; otherwise, <c>false</c>.</value>
		bool IsActiveCyberArkAimCertificateMode(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.CyberArkAimCertificateMode;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active cyber ark API version.
		/// </summary>
		/// <value><c>true</c> if this instance is active cyber ark API version; otherwise, <c>false</c>.</value>
		bool IsActiveCyberArkApiVersion(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.CyberArkApiVersion;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active cyber ark authentication mode.
		/// </summary>
		/// <value><c>true</c> if this instance is active cyber ark authentication mode; otherwise, <c>false</c>.</value>
		bool IsActiveCyberArkAuthenticationMode(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.CyberArkAuthenticationMode;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active cyber ark domain field.
		/// </summary>
		/// <value><c>true</c> if this instance is active cyber ark domain field; otherwise, <c>false</c>.</value>
		bool IsActiveCyberArkDomainField(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.CyberArkDomainField;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active cyber ark domain search method.
		/// </summary>
		/// <value><c>true</c> if this instance is active cyber ark domain search method; otherwise, <c>false</c>.</value>
		bool IsActiveCyberArkDomainSearchMethod(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.CyberArkDomainSearchMethod;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active keeper login type.
		/// </summary>
		/// <value><c>true</c> if this instance is active keeper login type; otherwise, <c>false</c>.</value>
		bool IsActiveKeeperLoginType(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.KeeperLoginType;
		}

        /// <summary>
        /// Gets a value indicating whether this instance is active 1Password mode.
        /// </summary>
        /// <value><c>true</c> if this instance is active 1Password mode; otherwise, <c>false</c>.</value>
        bool IsActiveOnePasswordMode (EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.OnePasswordMode;
		}

        /// <summary>
        /// Gets a value indicating whether this instance is active 1Password web host mode.
        /// </summary>
        /// <value><c>true</c> if this instance is active 1Password web host mode; otherwise, <c>false</c>.</value>
        bool IsActiveOnePasswordWebHostMode(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.OnePasswordWebHostMode;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active 1Password web endpoint.
		/// </summary>
		/// <value><c>true</c> if this instance is active 1Password web endpoint; otherwise, <c>false</c>.</value>
		bool IsActiveOnePasswordWebEndpoint(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.OnePasswordWebEndpoint;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active otp code state.
		/// </summary>
		/// <value><c>true</c> if this instance is active otp code state; otherwise, <c>false</c>.</value>
		bool IsActiveOtpCodeState(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.OTPCodeSize;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active otp hash mode.
		/// </summary>
		/// <value><c>true</c> if this instance is active otp hash mode; otherwise, <c>false</c>.</value>
		bool IsActiveOtpHashMode(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.OTPHashAlgorithm;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active pass portal host mode.
		/// </summary>
		/// <value><c>true</c> if this instance is active pass portal host mode; otherwise, <c>false</c>.</value>
		bool IsActivePassPortalHostMode(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.PassPortalHostMode;
		}


		/// <summary>
		/// Gets a value indicating whether this instance is active password list sort priority.
		/// </summary>
		/// <value><c>true</c> if this instance is active password list sort priority; otherwise, <c>false</c>.</value>
		bool IsActivePasswordListSortPriority(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.PasswordListSortPriority;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active passwordstate API mode.
		/// </summary>
		/// <value><c>true</c> if this instance is active passwordstate API mode; otherwise, <c>false</c>.</value>
		bool IsActivePasswordstateApiMode(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.PasswordstateAPIMode;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active pleasant password server credential search mode.
		/// </summary>
		/// <value><c>true</c> if this instance is active pleasant password server credential search mode; otherwise, <c>false</c>.</value>
		bool IsActivePleasantPasswordServerCredentialSearchMode(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.PleasantPasswordServerCredentialSearchMode;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active pm pro token.
		/// </summary>
		/// <value><c>true</c> if this instance is active pm pro token; otherwise, <c>false</c>.</value>
		bool IsActivePMProToken(PMProTokenModel value)
		{
			// Tokens are matched by their text, so two token models carrying the same token both
			// report active. A null argument throws NullReferenceException.
			return value.Token == PMProAuthToken;
		}

		/// <summary>
		/// Gets a value indicating whether this instance is active secret server credential mode.
		/// </summary>
		/// <value><c>true</c> if this instance is active secret server credential mode; otherwise, <c>false</c>.</value>
		bool IsActiveSecretServerCredentialMode(EnumValueModel value)
		{
			return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.SecretServerCredentialMode;
		}

        /// <summary>
        /// Gets a value indicating whether this instance is active Selected KeePass Method.
        /// </summary>
        /// <returns><c>true</c> if this instance is active KeePass method; otherwise, <c>false</c>.</returns>
        bool IsActiveKeePassMethod(EnumValueModel value)
        {
            return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.KeePassMethod;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is active KeePass mode.
        /// </summary>
        /// <returns><c>true</c> if this instance is active KeePass mode; otherwise, <c>false</c>.</returns>
        bool IsActiveKeePassMode(EnumValueModel value)
        {
            return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.KeePassMode;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is active KeePass Name Filtering mode.
        /// </summary>
        /// <returns><c>true</c> if this instance is active KeePass Name Filtering mode; otherwise, <c>false</c>.</returns>
        bool IsActiveKeePassNameFilteringMode(EnumValueModel value)
        {
            return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.KeePassNameFilteringMode;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is active KeePass Name Filtering Case Sensitive option.
        /// </summary>
        /// <returns><c>true</c> if this instance is active KeePass Name Filtering Case Sensitive option; otherwise, <c>false</c>.</returns>
        bool IsActiveKeePassCaseSensitive(EnumValueModel value)
        {
            // This reads the value stored by SelectedKeePassCaseSensitive, so both must use the
            // same DefaultBoolean numbering.
            return value.Value == (int)cc23c438bf8fd003014b7bcac03830f33.KeePassNameFilteringCaseSensitive;
        }

        #endregion

    }
}
