/*
 * Exposes a VPN connection's settings to macOS bindings as key-value-observable properties, each
 * choice list built once on first read and cached in a field. Setters write through to
 * `Connection` and wrap each change in `WillChangeValue`/`DidChangeValue` so bound controls
 * refresh. The application list merges built-in types, add-on types and, when needed, a
 * placeholder for an unmatched stored subtype. Apple VPN names come from running an AppleScript
 * through `osascript`. The credential source is stored as a connection ID string, and
 * `GetCredentialSourceMode` maps such strings back to a mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using AddOnRDM = RemoteDesktopManager.AddOn;

namespace Client.Scaffolds
{
	public partial class VPNConnectionMacModel : NSObject
	{
		/// <summary>
		/// Built once from every add-on VPN descriptor by looking up each descriptor's add-on ID,
		/// then cached for later calls.
		/// </summary>
		public AddOnRDM.AddOnInfo[] AddOnInfos
		{
			get
			{
				if (_addOnInfos == null)
					_addOnInfos = VPNService.Descriptors.OfType<AddOnVPNTypeDescriptor>().Select(f => AddOnManager.GetAddOnInfo(f.AddOn.AddOnID))
						.ToArray();
				return _addOnInfos;
			}
		}

		[Export("application")]
		public AddOnValueModel Application
		{
			// Returns the first entry of `AvailableApplications` that passes both selection
			// predicates, or null when none does.
			get => AvailableApplications.ToManagedArray<AddOnValueModel>().FirstOrDefault(m => _selectApplication(m) && _selectApplicationSubType(m));
			set
			{
				WillChangeValue(@"application");
				Connection.Application = (VPNApplication)value.Value;
				// Only the `Other` application keeps the entry's Id as a subtype; every other
				// choice clears it.
				if (value.Value == (int)VPNApplication.Other)
				{
					Connection.ApplicationSubType = value.Id;
				}
				else
				{
					Connection.ApplicationSubType = string.Empty;
				}
				DidChangeValue(@"application");
			}
		}

		[Export("availableAppleVPNMethods")]
		public NSArray AvailableAppleVPNMethods
		{
			get
			{
				if (_availableAppleVPNMethods == null)
					_availableAppleVPNMethods = UIHelper.GetEnumValues<AppleVPNMethod>();
				return _availableAppleVPNMethods;
			}
		}

		[Export("availableAppleVPNs")]
		public NSArray AvailableAppleVPNs
		{
			get
			{
				if (_availableAppleVPNs == null)
				{
					// The refresh assigns through the `AvailableAppleVPNs` setter, which both
					// fills the cache and notifies observers.
					RefreshAvailableAppleVPNs();
				}
				return _availableAppleVPNs;
			}
			set
			{
				WillChangeValue(@"availableAppleVPNs");
				_availableAppleVPNs = value;
				DidChangeValue(@"availableAppleVPNs");
			}
		}

		[Export("availableApplications")]
		public NSArray AvailableApplications
		{
			get
			{
				if (_availableApplications == null)
				{
					var mutableArray = new NSMutableArray();
					// Built-in application types come first, followed by the add-on types.
					mutableArray.AddObjects(BuildApplications());
					mutableArray.AddObjects(BuildApplicationsAddons());

					// When a subtype is stored but matches neither an add-on nor a descriptor, an
					// `Other` entry labelled unknown and carrying that subtype is appended, so the
					// stored value still has an entry in the list.
					if (!string.IsNullOrEmpty(Connection.ApplicationSubType))
					{
						var selectedAddOn = AddOnInfos.FirstOrDefault(_selectFromVpnAddons);
						if (selectedAddOn == null &&
						    VPNService.Descriptors.FirstOrDefault(_selectFromVpnDescriptor) == null)
						{
							var model = new AddOnValueModel(typeof(VPNApplication), VPNApplication.Other.ToString(), Daldevel.RemoteDesktopManager.Properties.UIResources.lblUnknown, Connection.ApplicationSubType);
							mutableArray.Add(model);
						}
					}

					_availableApplications = mutableArray;
				}
				return _availableApplications;
			}
		}

		[Export("availableBooleans")]
		public NSArray AvailableBooleans
		{
			get
			{
				if (_availableBooleans == null)
					_availableBooleans = UIHelper.GetEnumValues<DefaultBoolean>();
				return _availableBooleans;
			}
		}

		[Export("availableCredentialModes")]
		public NSArray AvailableCredentialModes
		{
			get
			{
				if (_availableCredentialModes == null)
				{
					// Only these eight modes are offered in the list.
					var arr = new List<CredentialSourceMode>
					{
						CredentialSourceMode.UsePrivateVaultCredential,
						CredentialSourceMode.UsePrivateVaultServerCredential,
						CredentialSourceMode.UsePrivateVaultSSHKey,
						CredentialSourceMode.UseConnectionCredential,
						CredentialSourceMode.LingeringPrivateVaultCredential,
						CredentialSourceMode.LingeringPrivateVaultSSHKey,
						CredentialSourceMode.LingeringPrivateVaultWebCredential,
						CredentialSourceMode.LingeringPrivateVaultServerCredential
					};

					_availableCredentialModes = UIHelper.GetEnumValuesIncluded(arr);
				}
				return _availableCredentialModes;
			}
		}

		[Export("availableCredentials")]
		public NSArray AvailableCredentials
		{
			get
			{
				if (_availableCredentials == null)
				{
					_availableCredentials = UIHelper.GetAvailableCredentials();
				}
				return _availableCredentials;
			}
		}

		[Export("closeConnectionAfterTimeMax")]
		public int CloseConnectionAfterTimeMax => _closeConnectionAfterTimeMax;

		[Export("closeConnectionAfterTimeMin")]
		public int CloseConnectionAfterTimeMin => 0;

		[Export("closeMode")]
		public EnumValueModel CloseMode
		{
			set
			{
				WillChangeValue(@"closeMode");
				Connection.CloseMode = (VPNCloseMode)value.Value;
				DidChangeValue(@"closeMode");
			}
		}

		[Export("credentialSourceMode")]
		public EnumValueModel CredentialSourceModeValue
		{
			set
			{
				WillChangeValue(@"credentialSourceMode");
				// `privateVaultSearchCredentialMode` is derived from the same ID, so both keys are
				// announced, and they are closed in reverse order.
				WillChangeValue(@"privateVaultSearchCredentialMode");
				if (value == null)
				{
					VPNCredentialConnectionID = string.Empty;
				}
				else
				{
					switch ((CredentialSourceMode)value.Value)
					{
						// Each mode stores a fixed identifier that `GetCredentialSourceMode` maps
						// back to the same mode; modes without a case, and null, store an empty
						// string.
						case CredentialSourceMode.UseConnectionCredential:
							VPNCredentialConnectionID = "{CA8E47A1-8CB7-4049-6E35-1AA92E0902BE}";
							break;
						case CredentialSourceMode.UsePrivateVaultSSHKey:
							VPNCredentialConnectionID = "{C1C76762-3F4E-41AE-433E-2A18E4709514}";
							break;
						case CredentialSourceMode.UsePrivateVaultWebCredential:
							VPNCredentialConnectionID = "{5319569A-00C6-448B-8931-31D3B90387C9}";
							break;
						case CredentialSourceMode.UsePrivateVaultCredential:
							VPNCredentialConnectionID = "{10ACF2F2-C5C8-4632-04B8-294CC3BF6E02}";
							break;
						case CredentialSourceMode.ForceSpecificCredential:
							VPNCredentialConnectionID = Guid.Empty.ToString();
							break;
						case CredentialSourceMode.UseWindowsCredential:
							VPNCredentialConnectionID = "{A7A4740F-9858-49BF-797E-DCCC8AAA3215}";
							break;
						default:
							VPNCredentialConnectionID = string.Empty;
							break;
					}
				}
				DidChangeValue(@"privateVaultSearchCredentialMode");
				DidChangeValue(@"credentialSourceMode");
			}
		}

		[Export("appleVPNMethod")]
		public EnumValueModel CurrentAppleVPNMethod
		{
			set
			{
				WillChangeValue(@"appleVPNMethod");
				// A null value or one outside the enum falls back to `Prompt`.
				if (value != null && Enum.IsDefined(typeof(AppleVPNMethod), value.Value))
				{
					Connection.AppleVPNMethod = (AppleVPNMethod)value.Value;
				}
				else
				{
					Connection.AppleVPNMethod = AppleVPNMethod.Prompt;
				}
				DidChangeValue(@"appleVPNMethod");
			}
		}

		[Export("currentCategoryVPNType")]
		public EnumValueModel CurrentCategoryVPNType
		{
			// Without an explicit choice this reflects the current `Application`.
			get => _currentCategoryVPNType ?? Application;
			set
			{
				WillChangeValue(@"currentCategoryVPNType");
				_currentCategoryVPNType = value;
				// The value must be an `AddOnValueModel`, since the cast throws otherwise; setting
				// it also updates `Connection.Application` through the `Application` setter.
				Application = (AddOnValueModel)_currentCategoryVPNType;
				DidChangeValue(@"currentCategoryVPNType");
			}
		}

		[Export("currentCategoryVPNTypes")]
		public NSArray CurrentCategoryVPNTypes
		{
			get
			{
				if (_currentCategoryVPNTypes == null)
				{
					// Filled through the setter so the first read also raises change
					// notifications; the list depends on `CurrentCategory`.
					CurrentCategoryVPNTypes = GetVPNType((VPNCategory)CurrentCategory.Value);
				}
				return _currentCategoryVPNTypes;
			}
			set
			{
				WillChangeValue(@"currentCategoryVPNTypes");
				_currentCategoryVPNTypes = value;
				DidChangeValue(@"currentCategoryVPNTypes");
			}
		}

		[Export("doCloseConnectionAfterTime")]
		public bool DoCloseConnectionAfterTime
		{
			get
			{
				// Any positive time counts as enabled.
				return CloseConnectionAfterTime > 0;
			}
			set
			{
				WillChangeValue(@"doCloseConnectionAfterTime");
				if (value)
				{
					// Enabling turns a value of 0 or -1 into 1; an existing positive time is kept.
					if (CloseConnectionAfterTime <= 0)
					{
						CloseConnectionAfterTime = 1;
					}
				}
				else
				{
					// Disabling resets 0 or positive values to 0; a negative value is left
					// unchanged and still reads as disabled.
					if (CloseConnectionAfterTime >= 0)
					{
						CloseConnectionAfterTime = 0;
					}
				}
				DidChangeValue(@"doCloseConnectionAfterTime");
			}
		}

		[Export("forceLocalhostWithDynamicPortValue")]
		public EnumValueModel ForceLocalhostWithDynamicPortValue
		{
			set
			{
				// A null value or one outside `DefaultBoolean` falls back to `Default`.
				if (value != null && Enum.IsDefined(typeof(DefaultBoolean), value.Value))
				{
					SetForceLocalhostWithDynamicPort((DefaultBoolean)value.Value);
				}
				else
				{
					SetForceLocalhostWithDynamicPort(DefaultBoolean.Default);
				}
			}
		}

		[Export("isAdapter")]
		public bool IsAdapter
		{
			get
			{
				// The three flags are re-read from `Connection.VPNConnectionWaitType` only while
				// all are false. A wait type matching none of the three therefore gets re-read on
				// every access.
				if (!_isAdapter && !_isTime && !_isDefault)
				{
					_isAdapter = Connection.VPNConnectionWaitType == VPNConnectionWaitType.AdapterNotMonitored;
					_isTime = Connection.VPNConnectionWaitType == VPNConnectionWaitType.Time;
					_isDefault = Connection.VPNConnectionWaitType == VPNConnectionWaitType.Default;
				}
				return _isAdapter;
			}
			set
			{
				WillChangeValue(@"isAdapter");
				_isAdapter = value;
				if (value)
				{
					// Clearing the other two goes through their setters; with false they change
					// only their flag and leave `Connection` untouched, so exactly one flag ends
					// up true. Setting a flag false on its own changes nothing in `Connection`,
					// and when all three are false the next read reloads them.
					IsTime = !value;
					IsDefault = !value;
					Connection.VPNConnectionWaitType = VPNConnectionWaitType.AdapterNotMonitored;
				}

				DidChangeValue(@"isAdapter");
			}
		}

		[Export("isDefault")]
		public bool IsDefault
		{
			get
			{
				if (!_isAdapter && !_isTime && !_isDefault)
				{
					_isAdapter = Connection.VPNConnectionWaitType == VPNConnectionWaitType.AdapterNotMonitored;
					_isTime = Connection.VPNConnectionWaitType == VPNConnectionWaitType.Time;
					_isDefault = Connection.VPNConnectionWaitType == VPNConnectionWaitType.Default;
				}
				return _isDefault;
			}
			set
			{
				WillChangeValue(@"isDefault");
				_isDefault = value;
				if (value)
				{
					IsAdapter = !value;
					IsTime = !value;
					Connection.VPNConnectionWaitType = VPNConnectionWaitType.Default;
				}

				DidChangeValue(@"isDefault");
			}
		}

		[Export("isTime")]
		public bool IsTime
		{
			get
			{
				if (!_isAdapter && !_isTime && !_isDefault)
				{
					_isAdapter = Connection.VPNConnectionWaitType == VPNConnectionWaitType.AdapterNotMonitored;
					_isTime = Connection.VPNConnectionWaitType == VPNConnectionWaitType.Time;
					_isDefault = Connection.VPNConnectionWaitType == VPNConnectionWaitType.Default;
				}
				return _isTime;
			}
			set
			{
				WillChangeValue(@"isTime");
				_isTime = value;
				if (value)
				{
					IsAdapter = !value;
					IsDefault = !value;
					Connection.VPNConnectionWaitType = VPNConnectionWaitType.Time;
				}

				DidChangeValue(@"isTime");
			}
		}

		[Export("mode")]
		public EnumValueModel Mode
		{
			set
			{
				WillChangeValue(@"mode");
				Connection.Mode = (VPNMode)value.Value;
				DidChangeValue(@"mode");
			}
		}

		[Export("privateVaultSearchCredentialMode")]
		public bool PrivateVaultSearchCredentialMode
		{
			get
			{
				// True only when the stored ID is the identifier that the credential setter writes
				// for `UseWindowsCredential`.
				return VPNCredentialConnectionID == "{A7A4740F-9858-49BF-797E-DCCC8AAA3215}";
			}
		}

		[Export("supportAdapter")]
		public bool SupportAdapter => _supportAdapter;

		[Export("vpnCloseModes")]
		public NSArray VPNCloseModes
		{
			get
			{
				if (_vPNCloseModes == null)
					_vPNCloseModes = UIHelper.GetEnumValues<VPNCloseMode>();
				return _vPNCloseModes;
			}
		}

		[Export("credentialConnection")]
		public ConnectionModel VPNCredentialConnection
		{
			set
			{
				WillChangeValue(@"credentialConnection");
				if (value == null)
				{
					VPNCredentialConnectionID = string.Empty;
				}
				else
				{
					// Any connection ID stored here maps back to `ForceSpecificCredential` in
					// `GetCredentialSourceMode`, unless it equals one of the fixed identifiers.
					VPNCredentialConnectionID = value.ID;
				}
				DidChangeValue(@"credentialConnection");
			}
		}

		[Export("vpnOpenModes")]
		public NSArray VPNOpenModes
		{
			get
			{
				// `Connect` is the only mode offered.
				if (_vPNOpenModes == null)
					_vPNOpenModes = UIHelper.GetEnumValuesIncluded(new[] { VPNMode.Connect });
				return _vPNOpenModes;
			}
		}

		[Export("waitIntervalMax")]
		public int WaitIntervalMax => _WaitIntervalMax;

		[Export("waitIntervalMin")]
		public int WaitIntervalMin => 0;

		/// <summary>
		/// Unlike the other minimums, this one allows -1.
		/// </summary>
		[Export("waitTimeMin")]
		public int WaitTimeMin => -1;

		[Export("waitTimeMax")]
		public int waitTimeMax => _waitTimeMax;

		public void RefreshAvailableAppleVPNs()
		{
			// The script lists every network service whose interface type is VPN, joins their
			// names with return characters and returns the result, so each output line holds one
			// service name.
			var sb = new StringBuilder();
			sb.Append(@"tell application ""System Events""" + Environment.NewLine);
			sb.Append(@"	tell current location of network preferences" + Environment.NewLine);
			sb.Append(@"		set all_services to services whose interface type is ""VPN""" + Environment.NewLine);
			sb.Append(@"		set AppleScript's text item delimiters to {return}" + Environment.NewLine);
			sb.Append(@"		set all_service_name to all_services as string" + Environment.NewLine);
			sb.Append(@"	end tell" + Environment.NewLine);
			sb.Append(@"end tell" + Environment.NewLine);
			sb.Append(@"return all_service_name" + Environment.NewLine);

			// The script text is passed as the process arguments, and standard output is
			// redirected so it can be read below.
			var proc = new Process
			{
				StartInfo = new ProcessStartInfo
				{
					FileName = @"/usr/bin/osascript",
					Arguments = sb.ToString(),
					UseShellExecute = false,
					RedirectStandardOutput = true,
					CreateNoWindow = true,
				},
			};

			bool rc = proc.Start();

			var list = new List<string>();

			// Lines are read until the stream ends, which keeps the method blocked until the
			// script has finished writing.
			while (!proc.StandardOutput.EndOfStream)
			{
				list.Add(proc.StandardOutput.ReadLine());
			}

			// Assigning through the property setter replaces the cached list and notifies
			// observers of `availableAppleVPNs`.
			this.AvailableAppleVPNs = NSArray.FromStrings(list.ToArray());
		}

		public void SetForceLocalhostWithDynamicPort(DefaultBoolean force)
		{
			// Change notifications go out under the `defaultValue` key, not under the name of the
			// property that calls this method.
			WillChangeValue(@"defaultValue");
			Connection.ForceLocalhostWithDynamicPort = force;
			DidChangeValue(@"defaultValue");
		}

		/// <summary>
		/// Maps the IDs written by the credential setter back to their modes: an empty string gives
		/// `None`, the six fixed identifiers give their modes, and any other value, such as a
		/// connection ID set through `credentialConnection`, gives `ForceSpecificCredential`.
		/// </summary>
		private static CredentialSourceMode GetCredentialSourceMode(string connectionId)
		{
			switch (connectionId)
			{
				case "":
					return CredentialSourceMode.None;
				case "{CA8E47A1-8CB7-4049-6E35-1AA92E0902BE}":
					return CredentialSourceMode.UseConnectionCredential;
				case "{C1C76762-3F4E-41AE-433E-2A18E4709514}":
					return CredentialSourceMode.UsePrivateVaultSSHKey;
				case "{5319569A-00C6-448B-8931-31D3B90387C9}":
					return CredentialSourceMode.UsePrivateVaultWebCredential;
				case "{10ACF2F2-C5C8-4632-04B8-294CC3BF6E02}":
					return CredentialSourceMode.UsePrivateVaultCredential;
				case "{A7A4740F-9858-49BF-797E-DCCC8AAA3215}":
					return CredentialSourceMode.UseWindowsCredential;
				default:
					return CredentialSourceMode.ForceSpecificCredential;
			}
		}
	}
}
