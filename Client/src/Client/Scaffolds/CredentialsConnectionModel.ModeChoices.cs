/*
 * Exposes the settings of one credentials connection to AppKit key-value bindings. The string
 * properties turn the connection's stored enums into display names and back. The lists of choices
 * are built on first read and cached in backing fields. The EnumValueModel setters write the
 * chosen value into the wrapped connection, falling back to a fixed member when given null or a
 * number the enum does not define. Every write is bracketed by WillChangeValue and DidChangeValue
 * under the exported key, so bound controls see the change.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Managers;
namespace Client.Scaffolds;

public partial class CredentialsConnectionModel : NSObject
{
	/// <summary>
	/// Reads and writes the connection directly with no change notification and no exported key, so
	/// bound controls are not told when it changes.
	/// </summary>
	public CredentialResolverConnectionType CredentialType
	{
		get
		{
			return CredentialsConnection.CredentialType;
		}
		set
		{
			CredentialsConnection.CredentialType = value;
		}
	}

	/// <summary>
	/// Nearly every accessor in this file goes through this property, so if the backing field is
	/// null they throw NullReferenceException on first use.
	/// </summary>
	public CredentialsConnection CredentialsConnection => credentialsConnection;

	/// <summary>
	/// Bound controls see a display name rather than the enum. The getter converts the stored type
	/// to its name, and the setter converts a chosen name back through ConnectionStringService.
	/// </summary>
	[Export("dataProviderType")]
	public string DataProviderType
	{
		get
		{
			return ConnectionStringService.GetDataProviderDisplayNameFromType(CredentialsConnection.DataProviderType);
		}
		set
		{
			WillChangeValue("dataProviderType");
			// A null, empty or whitespace-only name skips the lookup and stores Undefined. For
			// example, binding "" or "  " clears the provider to Undefined.
			if (string.IsNullOrWhiteSpace(value))
			{
				this.CredentialsConnection.DataProviderType = ConnectionStringDataProviderType.Undefined;
			}
			else
			{
				CredentialsConnection.DataProviderType = ConnectionStringService.GetDataProviderTypeFromDisplayName(value);
			}
			DidChangeValue("dataProviderType");
		}
	}

	/// <summary>
	/// Follows the same name-to-enum round trip as DataProviderType, with blank input mapping to
	/// Undefined.
	/// </summary>
	[Export("dataSourceType")]
	public string DataSourceType
	{
		get
		{
			return ConnectionStringService.GetDataSourceDisplayNameFromType(CredentialsConnection.DataSourceType);
		}
		set
		{
			WillChangeValue("dataSourceType");
			if (string.IsNullOrWhiteSpace(value))
			{
				this.CredentialsConnection.DataSourceType = ConnectionStringDataSourceType.Undefined;
			}
			else
			{
				CredentialsConnection.DataSourceType = ConnectionStringService.GetDataSourceTypeFromDisplayName(value);
			}
			DidChangeValue("dataSourceType");
		}
	}

	/// <summary>
	/// Computed from the connection on each read. Nothing in this file raises a change notification
	/// under this key, including the cyberArkApiVersion setter.
	/// </summary>
	[Export("isCyberArkApiVersion10")]
	public bool IsCyberArkApiVersion10 => CredentialsConnection.CyberArkApiVersion == CyberArkApiVersion.Version_10;

	[Export("availableOnePasswordModeTypes")]
	public NSArray AvailableOnePasswordModeTypes
	{
		get
		{
			// The list is built on first read and then the same array instance is returned on
			// every later read. The null argument is passed through to UIHelper.GetEnumValues
			// unchanged.
			if (availableOnePasswordModeTypes == null)
			{
				availableOnePasswordModeTypes = UIHelper.GetEnumValues<OnePasswordModeType>(null);
			}
			return availableOnePasswordModeTypes;
		}
	}

	[Export("availableKeePassModes")]
	public NSArray AvailableKeePassModes
	{
		get
		{
			if (availableKeePassModes == null)
			{
				availableKeePassModes = UIHelper.GetEnumValues<KeePassMode>(null);
			}
			return availableKeePassModes;
		}
		// This is the one list in this file that can be replaced. Assigning null makes the next
		// read rebuild the full enum list.
		set
		{
			WillChangeValue("availableKeePassModes");
			availableKeePassModes = value;
			DidChangeValue("availableKeePassModes");
		}
	}

	[Export("availableKeePassMethods")]
	public NSArray AvailableKeePassMethods
	{
		get
		{
			if (availableKeePassMethods == null)
			{
				availableKeePassMethods = UIHelper.GetEnumValues<KeePassMethod>(null);
			}
			return availableKeePassMethods;
		}
	}

	[Export("availableKeePassNameFilteringModes")]
	public NSArray AvailableKeePassNameFilteringModes
	{
		get
		{
			if (availableKeePassNameFilteringModes == null)
			{
				availableKeePassNameFilteringModes = UIHelper.GetEnumValues<KeePassNameFilteringMode>(null);
			}
			return availableKeePassNameFilteringModes;
		}
	}


	/// <summary>
	/// The enum type is fully qualified because this class has its own properties named
	/// OTPHashAlgorithm and OTPCodeSize. Inside the class, the bare names would resolve to those
	/// properties.
	/// </summary>
	[Export("availableHashAlgorithm")]
	public NSArray AvailableHashAlgorithm
	{
		get
		{
			if (availableHashAlgorithm == null)
			{
				availableHashAlgorithm = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.OTPHashAlgorithm>(null);
			}
			return availableHashAlgorithm;
		}
	}

	[Export("availableOTPCodeSize")]
	public NSArray AvailableOTPCodeSize
	{
		get
		{
			if (availableOTPCodeSize == null)
			{
				availableOTPCodeSize = UIHelper.GetEnumValues<Daldevel.RemoteDesktopManager.OTPCodeSize>(null);
			}
			return availableOTPCodeSize;
		}
	}

	[Export("availablePasswordListSortPriority")]
	public NSArray AvailablePasswordListSortPriority
	{
		get
		{
			if (availablePasswordListSortPriority == null)
			{
				availablePasswordListSortPriority = UIHelper.GetEnumValues<PasswordListSortPriority>(null);
			}
			return availablePasswordListSortPriority;
		}
	}

	[Export("availableBitWardenHostsModes")]
	public NSArray AvailableBitWardenHostsModes
	{
		get
		{
			if (availableBitWardenHostsModes == null)
			{
				availableBitWardenHostsModes = UIHelper.GetEnumValues<BitwardenHostMode>(null);
			}
			return availableBitWardenHostsModes;
		}
	}

	[Export("availablePleasantPasswordServerCredentialSearchModes")]
	public NSArray AvailablePleasantPasswordServerCredentialSearchModes
	{
		get
		{
			if (availablePleasantPasswordServerCredentialSearchModes == null)
			{
				availablePleasantPasswordServerCredentialSearchModes = UIHelper.GetEnumValues<PleasantPasswordServerCredentialSearchMode>(null);
			}
			return availablePleasantPasswordServerCredentialSearchModes;
		}
	}

	[Export("availableSecretServerCredentialModes")]
	public NSArray AvailableSecretServerCredentialModes
	{
		get
		{
			if (availableSecretServerCredentialModes == null)
			{
				availableSecretServerCredentialModes = UIHelper.GetEnumValues<SecretServerCredentialMode>(null);
			}
			return availableSecretServerCredentialModes;
		}
	}

	[Export("availablePasswordStateApiModes")]
	public NSArray AvailablePasswordStateApiModes
	{
		get
		{
			if (availablePasswordStateApiModes == null)
			{
				availablePasswordStateApiModes = UIHelper.GetEnumValues<PasswordStateApiMode>(null);
			}
			return availablePasswordStateApiModes;
		}
	}
	/// <summary>
	/// Caches the DefaultBoolean choices the same lazy way as the other lists.
	/// </summary>
	[Export("availableGenericDefaultBoolean")]
	public NSArray AvailableGenericDefaultBoolean
	{
		get
		{
			if (availableGenericDefaultBoolean == null)
			{
				availableGenericDefaultBoolean = UIHelper.GetEnumValues<DefaultBoolean>(null);
			}
			return availableGenericDefaultBoolean;
		}
	}

	[Export("availableKeeperLoginTypes")]
	public NSArray AvailableKeeperLoginTypes
	{
		get
		{
			if (availableKeeperLoginTypes == null)
			{
				availableKeeperLoginTypes = UIHelper.GetEnumValues<KeeperLoginType>(null);
			}
			return availableKeeperLoginTypes;
		}
	}

	[Export("availableCyberArkAimCertificateModes")]
	public NSArray AvailableCyberArkAimCertificateModes
	{
		get
		{
			if (availableCyberArkAimCertificateModes == null)
			{
				// Unlike the other lists, this one is built from an explicit dictionary with a
				// single entry. It pairs Automatic with its resource label, a space and the
				// unsupported label.
				Dictionary<CyberArkAimCertificateMode, string> dictionary = new Dictionary<CyberArkAimCertificateMode, string>();
				dictionary.Add(CyberArkAimCertificateMode.Automatic, BusinessResources.CyberArkAimCertificateMode_Automatic + " " + UIResources.lblUnsupported);
				availableCyberArkAimCertificateModes = UIHelper.GetEnumValues(dictionary);
			}
			return availableCyberArkAimCertificateModes;
		}
	}

	/// <summary>
	/// Caches the API version choices used by the cyberArkApiVersion setter below.
	/// </summary>
	[Export("availableCyberArkApiVersions")]
	public NSArray AvailableCyberArkApiVersions
	{
		get
		{
			if (availableCyberArkApiVersions == null)
			{
				availableCyberArkApiVersions = UIHelper.GetEnumValues<CyberArkApiVersion>(null);
			}
			return availableCyberArkApiVersions;
		}
	}
	[Export("availableCyberArkAuthenticationModes")]
	public NSArray AvailableCyberArkAuthenticationModes
	{
		get
		{
			if (availableCyberArkAuthenticationModes == null)
			{
				availableCyberArkAuthenticationModes = UIHelper.GetEnumValues<CyberArkAuthenticationMode>(null);
			}
			return availableCyberArkAuthenticationModes;
		}
	}

	[Export("availableCyberArkDomainFields")]
	public NSArray AvailableCyberArkDomainFields
	{
		get
		{
			if (availableCyberArkDomainFields == null)
			{
				availableCyberArkDomainFields = UIHelper.GetEnumValues<CyberArkDomainField>(null);
			}
			return availableCyberArkDomainFields;
		}
	}

	[Export("availableCyberArkDomainSearchMethods")]
	public NSArray AvailableCyberArkDomainSearchMethods
	{
		get
		{
			if (availableCyberArkDomainSearchMethods == null)
			{
				availableCyberArkDomainSearchMethods = UIHelper.GetEnumValues<CyberArkDomainSearchMethod>(null);
			}
			return availableCyberArkDomainSearchMethods;
		}
	}

	[Export("availablePMProTokens")]
	public NSArray AvailablePMProTokens
	{
		get
		{
			if (availablePMProTokens == null)
			{
				// Each token from PMProManager.GetPMProTokenComboArray is wrapped in an
				// EnumValueModel whose two arguments are both the token's ToString text. The list
				// is cached once, so a later change to PMProAuthToken does not rebuild it.
				NSMutableArray tokens = new NSMutableArray();
				ExtensionUtils.ForEach<PMProToken>(PMProManager.GetPMProTokenComboArray(PMProAuthToken), delegate(PMProToken x)
				{
					tokens.Add(new EnumValueModel(x.ToString(), x.ToString()));
				});
				availablePMProTokens = tokens;
			}
			return availablePMProTokens;
		}
	}
	/// <summary>
	/// Both OnePassword web lists pair with the onePasswordWebEndpointValue and
	/// onePasswordWebHostModeValue setters further down.
	/// </summary>
	[Export("availableOnePasswordWebEndpoints")]
	public NSArray AvailableOnePasswordWebEndpoints
	{
		get
		{
			if (availableOnePasswordWebEndpoints == null)
			{
				availableOnePasswordWebEndpoints = UIHelper.GetEnumValues<OnePasswordWebEndpoint>(null);
			}
			return availableOnePasswordWebEndpoints;
		}
	}

	[Export("availableOnePasswordWebHostMode")]
	public NSArray AvailableOnePasswordWebHostMode
	{
		get
		{
			if (availableOnePasswordWebHostMode == null)
			{
				availableOnePasswordWebHostMode = UIHelper.GetEnumValues<OnePasswordWebHostMode>(null);
			}
			return availableOnePasswordWebHostMode;
		}
	}

	/// <summary>
	/// Caches PassPortal host modes lazily like the other enum lists.
	/// </summary>
	[Export("availablePassPortalHostModes")]
	public NSArray AvailablePassPortalHostModes
	{
		get
		{
			if (availablePassPortalHostModes == null)
			{
				availablePassPortalHostModes = UIHelper.GetEnumValues<PassPortalHostMode>(null);
			}
			return availablePassPortalHostModes;
		}
	}

	[Export("privateKeyType")]
	public EnumValueModel CurrentPrivateKeyType
	{
		// Write-only: it has no getter, so the stored type is not read back under this key.
		set
		{
			WillChangeValue("privateKeyType");
			// A null model, or a Value that is not a defined PrivateKeyType member, stores
			// default(PrivateKeyType), which is numeric zero. For example, a Value of 99 that
			// names no member ends up as 0.
			if (value == null || !Enum.IsDefined(typeof(PrivateKeyType), value.Value))
			{
				CredentialsConnection.PrivateKeyType = default(PrivateKeyType);
			}
			else
			{
				this.CredentialsConnection.PrivateKeyType = (PrivateKeyType)value.Value;
			}
			DidChangeValue("privateKeyType");
		}
	}

	[Export("cyberArkApiVersion")]
	public EnumValueModel CyberArkApiVersionValue
	{
		set
		{
			WillChangeValue("cyberArkApiVersion");
			// Only the cyberArkApiVersion key is announced here. Observers of
			// isCyberArkApiVersion10 get no notification from this setter.
			if (value == null || !Enum.IsDefined(typeof(CyberArkApiVersion), value.Value))
			{
				CredentialsConnection.CyberArkApiVersion = default(CyberArkApiVersion);
			}
			else
			{
				this.CredentialsConnection.CyberArkApiVersion = (CyberArkApiVersion)value.Value;
			}
			DidChangeValue("cyberArkApiVersion");
		}
	}

	[Export("cyberArkAimCertificateMode")]
	public EnumValueModel CyberArkAimCertificateModeValue
	{
		set
		{
			WillChangeValue("cyberArkAimCertificateMode");
			// Unlike its neighbours, this setter falls back to Automatic rather than to the enum's
			// zero value. Automatic is also the only entry in
			// AvailableCyberArkAimCertificateModes.
			if (value == null || !Enum.IsDefined(typeof(CyberArkAimCertificateMode), value.Value))
			{
				CredentialsConnection.CyberArkAimCertificateMode = CyberArkAimCertificateMode.Automatic;
			}
			else
			{
				this.CredentialsConnection.CyberArkAimCertificateMode = (CyberArkAimCertificateMode)value.Value;
			}
			DidChangeValue("cyberArkAimCertificateMode");
		}
	}

	[Export("cyberArkAuthenticationMode")]
	public EnumValueModel CyberArkAuthenticationModeValue
	{
		set
		{
			WillChangeValue("cyberArkAuthenticationMode");
			// Uses the same null or undefined fallback to the zero value as the other enum
			// setters.
			if (value == null || !Enum.IsDefined(typeof(CyberArkAuthenticationMode), value.Value))
			{
				CredentialsConnection.CyberArkAuthenticationMode = default(CyberArkAuthenticationMode);
			}
			else
			{
				this.CredentialsConnection.CyberArkAuthenticationMode = (CyberArkAuthenticationMode)value.Value;
			}
			DidChangeValue("cyberArkAuthenticationMode");
		}
	}

	[Export("cyberArkDomainField")]
	public EnumValueModel CyberArkDomainFieldValue
	{
		set
		{
			WillChangeValue("cyberArkDomainField");
			// Stores the chosen domain field on the connection, using the zero value for null or
			// undefined input.
			if (value == null || !Enum.IsDefined(typeof(CyberArkDomainField), value.Value))
			{
				CredentialsConnection.CyberArkDomainField = default(CyberArkDomainField);
			}
			else
			{
				this.CredentialsConnection.CyberArkDomainField = (CyberArkDomainField)value.Value;
			}
			DidChangeValue("cyberArkDomainField");
		}
	}

	[Export("cyberArkDomainSearchMethod")]
	public EnumValueModel CyberArkDomainSearchMethodValue
	{
		set
		{
			WillChangeValue("cyberArkDomainSearchMethod");
			// Stores the domain search method, again falling back to the zero value.
			if (value == null || !Enum.IsDefined(typeof(CyberArkDomainSearchMethod), value.Value))
			{
				CredentialsConnection.CyberArkDomainSearchMethod = default(CyberArkDomainSearchMethod);
			}
			else
			{
				this.CredentialsConnection.CyberArkDomainSearchMethod = (CyberArkDomainSearchMethod)value.Value;
			}
			DidChangeValue("cyberArkDomainSearchMethod");
		}
	}

	[Export("isMyDefaultPrivateKeyMode")]
	public bool IsMyDefaultPrivateKeyMode
	{
		get
		{
			return isMyDefaultPrivateKeyMode;
		}
		set
		{
			// Also announces usePrivateKeyToggled, with the two Will calls nested inside the Did
			// calls in reverse order. Observers of that key therefore re-read when this flag
			// changes.
			WillChangeValue("isMyDefaultPrivateKeyMode");
			WillChangeValue("usePrivateKeyToggled");
			isMyDefaultPrivateKeyMode = value;
			DidChangeValue("usePrivateKeyToggled");
			DidChangeValue("isMyDefaultPrivateKeyMode");
		}
	}

	/// <summary>
	/// Kept in the model's own field, not on the connection, so it is not saved by writing to
	/// CredentialsConnection.
	/// </summary>
	[Export("isMyPersonalCredential")]
	public bool IsMyPersonalCredential
	{
		get
		{
			return isMyPersonalCredential;
		}
		set
		{
			WillChangeValue("isMyPersonalCredential");
			isMyPersonalCredential = value;
			DidChangeValue("isMyPersonalCredential");
		}
	}

	[Export("keeperLoginType")]
	public EnumValueModel KeeperLoginTypeValue
	{
		set
		{
			WillChangeValue("keeperLoginType");
			// Stores the Keeper login type, using the zero value for null or undefined input.
			if (value == null || !Enum.IsDefined(typeof(KeeperLoginType), value.Value))
			{
				CredentialsConnection.KeeperLoginType = default(KeeperLoginType);
			}
			else
			{
				this.CredentialsConnection.KeeperLoginType = (KeeperLoginType)value.Value;
			}
			DidChangeValue("keeperLoginType");
		}
	}

	[Export("onePasswordModeTypeValue")]
	public EnumValueModel OnePasswordModeTypeValue
	{
		set
		{
			// Routes the choice through SetOnePasswordMode instead of assigning to the connection.
			// This setter raises no WillChangeValue or DidChangeValue of its own.
			if (value == null || !Enum.IsDefined(typeof(OnePasswordModeType), value.Value))
			{
				SetOnePasswordMode(default(OnePasswordModeType));
			}
			else
			{
				SetOnePasswordMode((OnePasswordModeType)value.Value);
			}
		}
	}

	[Export("onePasswordWebHostModeValue")]
	public EnumValueModel OnePasswordWebHostModeValue
	{
		set
		{
			WillChangeValue("onePasswordWebHostModeValue");
			// The notification key carries the Value suffix, so it matches the exported name and
			// not the connection's property name.
			if (value == null || !Enum.IsDefined(typeof(OnePasswordWebHostMode), value.Value))
			{
				CredentialsConnection.OnePasswordWebHostMode = default(OnePasswordWebHostMode);
			}
			else
			{
				this.CredentialsConnection.OnePasswordWebHostMode = (OnePasswordWebHostMode)value.Value;
			}
			DidChangeValue("onePasswordWebHostModeValue");
		}
	}

	[Export("onePasswordWebEndpointValue")]
	public EnumValueModel OnePasswordWebEndpointValue
	{
		set
		{
			WillChangeValue("onePasswordWebEndpointValue");
			// Same pattern as the host mode setter: an undefined or null endpoint stores the zero
			// value.
			if (value == null || !Enum.IsDefined(typeof(OnePasswordWebEndpoint), value.Value))
			{
				CredentialsConnection.OnePasswordWebEndpoint = default(OnePasswordWebEndpoint);
			}
			else
			{
				this.CredentialsConnection.OnePasswordWebEndpoint = (OnePasswordWebEndpoint)value.Value;
			}
			DidChangeValue("onePasswordWebEndpointValue");
		}
	}

	[Export("oTPCodeSize")]
	public EnumValueModel OTPCodeSize
	{
		set
		{
			WillChangeValue("oTPCodeSize");
			// Null and undefined input take separate branches here, but both store the default
			// code size. The result is the same as the single-condition setters.
			if (value == null)
			{
				CredentialsConnection.OTPCodeSize = default(Daldevel.RemoteDesktopManager.OTPCodeSize);
			}
			else if (Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.OTPCodeSize), value.Value))
			{
				this.CredentialsConnection.OTPCodeSize = (Daldevel.RemoteDesktopManager.OTPCodeSize)value.Value;
			}
			else
			{
				CredentialsConnection.OTPCodeSize = default(Daldevel.RemoteDesktopManager.OTPCodeSize);
			}
			DidChangeValue("oTPCodeSize");
		}
	}

	[Export("oTPHashAlgorithm")]
	public EnumValueModel OTPHashAlgorithm
	{
		set
		{
			WillChangeValue("oTPHashAlgorithm");
			// Mirrors the code size setter: null or an undefined Value stores the default hash
			// algorithm.
			if (value == null)
			{
				CredentialsConnection.OTPHashAlgorithm = default(Daldevel.RemoteDesktopManager.OTPHashAlgorithm);
			}
			else if (Enum.IsDefined(typeof(Daldevel.RemoteDesktopManager.OTPHashAlgorithm), value.Value))
			{
				this.CredentialsConnection.OTPHashAlgorithm = (Daldevel.RemoteDesktopManager.OTPHashAlgorithm)value.Value;
			}
			else
			{
				CredentialsConnection.OTPHashAlgorithm = default(Daldevel.RemoteDesktopManager.OTPHashAlgorithm);
			}
			DidChangeValue("oTPHashAlgorithm");
		}
	}

	[Export("bitWardenHostMode")]
	public EnumValueModel CurrentBitWardenHostMode
	{
		// This is the only EnumValueModel property in this file with a getter. It converts the
		// cached list to a managed array and returns the first entry that
		// IsActiveBitwardenHostMode accepts, or null when none match.
		get { return AvailableBitWardenHostsModes.ToManagedArray<EnumValueModel>().FirstOrDefault(IsActiveBitwardenHostMode); }
		set
		{
			WillChangeValue("bitWardenHostMode");
			// A null or undefined choice resets the connection to the zero BitwardenHostMode.
			// After DidChangeValue, the getter's search then returns whichever entry
			// IsActiveBitwardenHostMode accepts.
			if (value == null || !Enum.IsDefined(typeof(BitwardenHostMode), value.Value))
			{
				CredentialsConnection.BitwardenHostMode = default(BitwardenHostMode);
			}
			else
			{
				this.CredentialsConnection.BitwardenHostMode = (BitwardenHostMode)value.Value;
			}
			DidChangeValue("bitWardenHostMode");
		}
	}
}
