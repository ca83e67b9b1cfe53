/*
 * Exposes the settings held by the object in field c243c40e8506061110f9ed0179cedfe3e as
 * Objective-C key-value-coding properties, so AppKit controls can bind to them by the key given in
 * each Export attribute. Every property follows one pattern. The getter reads the same-named
 * member of that backing object. The setter writes to that member only when the value differs,
 * wrapping the write in WillChangeValue and DidChangeValue and then calling OnPropertyChanged with
 * the same key. No value is cached in this part of the class; each read and write goes straight to
 * the backing object.
 */
using AppKit;
using Foundation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;

namespace Client.Scaffolds
{
	public partial class OptionModel : NSObject
	{
		/// <summary>
		/// The exported key is the name Cocoa bindings and key-value observing use for this
		/// property, and it is the same string passed to WillChangeValue, DidChangeValue and
		/// OnPropertyChanged below. If the attribute and the notification strings drift apart,
		/// observers bound to "pSExecInstallationPath" would stop seeing changes.
		/// </summary>
		[Export("pSExecInstallationPath")]
		public string PSExecInstallationPath {
			// String getters have three outcomes: with no backing object the result is null, a
			// null stored path becomes string.Empty, and any other stored value is returned as is.
			// A bound text field therefore sees an empty string rather than null while the backing
			// object exists.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.PSExecInstallationPath == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.PSExecInstallationPath;
			set {
				// The setter has no null branch for the backing object, unlike the getter, so the
				// backing object must be assigned before any value is written. The != test on
				// strings is an ordinal value comparison, so writing the same text again raises no
				// notifications.
				if (c243c40e8506061110f9ed0179cedfe3e.PSExecInstallationPath != value) {
					// WillChangeValue must come before the assignment so key-value observers can
					// capture the old value, and DidChangeValue must follow it so they read the
					// new one; swapping either around the assignment would give observers the
					// wrong before or after state.
					WillChangeValue("pSExecInstallationPath");
					c243c40e8506061110f9ed0179cedfe3e.PSExecInstallationPath = value;
					DidChangeValue("pSExecInstallationPath");
					// OnPropertyChanged runs only after the key-value-observing pair has closed,
					// with the same key, so listeners of that method see the value already stored.
					OnPropertyChanged("pSExecInstallationPath");
				}
			}
		}

		[Export("puttyInstallationPath")]
		public string PuttyInstallationPath {
			// Example of the getter and setter rules together: if the stored path is null, the
			// getter returns "". Setting "" then passes the "" != null test, so notifications fire
			// and "" is stored, even though the getter returned "" both before and after.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.PuttyInstallationPath == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.PuttyInstallationPath;
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.PuttyInstallationPath != value) {
					WillChangeValue("puttyInstallationPath");
					c243c40e8506061110f9ed0179cedfe3e.PuttyInstallationPath = value;
					DidChangeValue("puttyInstallationPath");
					OnPropertyChanged("puttyInstallationPath");
				}
			}
		}

		/// <summary>
		/// Exported as "quickConnectMaxItem"; the setter below uses this same key for every
		/// notification.
		/// </summary>
		[Export("quickConnectMaxItem")]
		public int QuickConnectMaxItem {
			// Value-type getters only guard the backing object: with none assigned this returns 0,
			// which a caller cannot tell apart from a stored 0.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(int) : c243c40e8506061110f9ed0179cedfe3e.QuickConnectMaxItem);
			set {
				// The setter does no range check, so zero or negative counts are stored as given
				// and notifications fire for them like any other change.
				if (c243c40e8506061110f9ed0179cedfe3e.QuickConnectMaxItem != value) {
					WillChangeValue("quickConnectMaxItem");
					c243c40e8506061110f9ed0179cedfe3e.QuickConnectMaxItem = value;
					DidChangeValue("quickConnectMaxItem");
					OnPropertyChanged("quickConnectMaxItem");
				}
			}
		}

		[Export("quickConnectPrefix")]
		public string QuickConnectPrefix {
			// Same three-way read as the other strings: null with no backing object, "" for a null
			// stored prefix, otherwise the stored text.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.QuickConnectPrefix == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.QuickConnectPrefix;
			set {
				// Case differences count as a change here, since the comparison is ordinal; "abc"
				// replacing "ABC" notifies observers.
				if (c243c40e8506061110f9ed0179cedfe3e.QuickConnectPrefix != value) {
					WillChangeValue("quickConnectPrefix");
					c243c40e8506061110f9ed0179cedfe3e.QuickConnectPrefix = value;
					DidChangeValue("quickConnectPrefix");
					OnPropertyChanged("quickConnectPrefix");
				}
			}
		}

		[Export("quickConnectSorted")]
		public bool QuickConnectSorted {
			// Reads false when the backing object is absent, the same value as a stored false.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.QuickConnectSorted);
			set {
				// Re-setting the current bool value is a no-op, so toggling a checkbox bound to
				// this key only notifies on an actual flip.
				if (c243c40e8506061110f9ed0179cedfe3e.QuickConnectSorted != value) {
					WillChangeValue("quickConnectSorted");
					c243c40e8506061110f9ed0179cedfe3e.QuickConnectSorted = value;
					DidChangeValue("quickConnectSorted");
					OnPropertyChanged("quickConnectSorted");
				}
			}
		}

		[Export("quickConnectType")]
		public string QuickConnectType {
			// A null QuickConnectType reads as "", so code comparing the result against null only
			// catches the missing backing object, not an unset value.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.QuickConnectType == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.QuickConnectType;
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.QuickConnectType != value) {
					WillChangeValue("quickConnectType");
					c243c40e8506061110f9ed0179cedfe3e.QuickConnectType = value;
					DidChangeValue("quickConnectType");
					OnPropertyChanged("quickConnectType");
				}
			}
		}

		[Export("radminInstallationPath")]
		public string RadminInstallationPath {
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.RadminInstallationPath == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.RadminInstallationPath;
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RadminInstallationPath != value) {
					WillChangeValue("radminInstallationPath");
					c243c40e8506061110f9ed0179cedfe3e.RadminInstallationPath = value;
					DidChangeValue("radminInstallationPath");
					OnPropertyChanged("radminInstallationPath");
				}
			}
		}

		[Export("rDClientAdditionalParameters")]
		public string RDClientAdditionalParameters {
			// The parameters string is returned exactly as stored; no trimming or splitting
			// happens here.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.RDClientAdditionalParameters == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.RDClientAdditionalParameters;
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDClientAdditionalParameters != value) {
					WillChangeValue("rDClientAdditionalParameters");
					c243c40e8506061110f9ed0179cedfe3e.RDClientAdditionalParameters = value;
					DidChangeValue("rDClientAdditionalParameters");
					OnPropertyChanged("rDClientAdditionalParameters");
				}
			}
		}

		[Export("rDClientInstallationPath")]
		public string RDClientInstallationPath {
			// Returns "" for a stored null path and null only when there is no backing object at
			// all.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.RDClientInstallationPath == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.RDClientInstallationPath;
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDClientInstallationPath != value) {
					WillChangeValue("rDClientInstallationPath");
					c243c40e8506061110f9ed0179cedfe3e.RDClientInstallationPath = value;
					DidChangeValue("rDClientInstallationPath");
					OnPropertyChanged("rDClientInstallationPath");
				}
			}
		}

		[Export("rDMOAutomaticSignIn")]
		public bool RDMOAutomaticSignIn {
			// Bool flags in this class fall back to false when the backing object is absent.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RDMOAutomaticSignIn);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDMOAutomaticSignIn != value) {
					WillChangeValue("rDMOAutomaticSignIn");
					c243c40e8506061110f9ed0179cedfe3e.RDMOAutomaticSignIn = value;
					DidChangeValue("rDMOAutomaticSignIn");
					OnPropertyChanged("rDMOAutomaticSignIn");
				}
			}
		}

		[Export("rDMOUrl")]
		public string RDMOUrl {
			// The URL text is passed through without validation; any string, including "", is
			// stored if it differs.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.RDMOUrl == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.RDMOUrl;
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDMOUrl != value) {
					WillChangeValue("rDMOUrl");
					c243c40e8506061110f9ed0179cedfe3e.RDMOUrl = value;
					DidChangeValue("rDMOUrl");
					OnPropertyChanged("rDMOUrl");
				}
			}
		}

		[Export("rDMOUserName")]
		public string RDMOUserName {
			// Null stored user name reads as "", so a bound field shows it as blank.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.RDMOUserName == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.RDMOUserName;
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDMOUserName != value) {
					WillChangeValue("rDMOUserName");
					c243c40e8506061110f9ed0179cedfe3e.RDMOUserName = value;
					DidChangeValue("rDMOUserName");
					OnPropertyChanged("rDMOUserName");
				}
			}
		}

		[Export("rDPApplicationPathOverride")]
		public string RDPApplicationPathOverride {
			// Like the other strings, a null stored override is surfaced as "".
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.RDPApplicationPathOverride == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.RDPApplicationPathOverride;
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPApplicationPathOverride != value) {
					WillChangeValue("rDPApplicationPathOverride");
					c243c40e8506061110f9ed0179cedfe3e.RDPApplicationPathOverride = value;
					DidChangeValue("rDPApplicationPathOverride");
					OnPropertyChanged("rDPApplicationPathOverride");
				}
			}
		}

		[Export("rDPCustomHeight")]
		public int RDPCustomHeight {
			// Reads 0 with no backing object; no minimum or maximum is applied in either accessor.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(int) : c243c40e8506061110f9ed0179cedfe3e.RDPCustomHeight);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPCustomHeight != value) {
					WillChangeValue("rDPCustomHeight");
					c243c40e8506061110f9ed0179cedfe3e.RDPCustomHeight = value;
					DidChangeValue("rDPCustomHeight");
					OnPropertyChanged("rDPCustomHeight");
				}
			}
		}

		[Export("rDPCustomWidth")]
		public int RDPCustomWidth {
			// Width and height are separate keys, so changing both fires two independent
			// notification sequences, each with its own WillChangeValue, DidChangeValue and
			// OnPropertyChanged.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(int) : c243c40e8506061110f9ed0179cedfe3e.RDPCustomWidth);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPCustomWidth != value) {
					WillChangeValue("rDPCustomWidth");
					c243c40e8506061110f9ed0179cedfe3e.RDPCustomWidth = value;
					DidChangeValue("rDPCustomWidth");
					OnPropertyChanged("rDPCustomWidth");
				}
			}
		}

		[Export("rDPDisableExternalSessionPasswordAutoFill")]
		public bool RDPDisableExternalSessionPasswordAutoFill {
			// Falls back to false when the backing object is missing.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RDPDisableExternalSessionPasswordAutoFill);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPDisableExternalSessionPasswordAutoFill != value) {
					WillChangeValue("rDPDisableExternalSessionPasswordAutoFill");
					c243c40e8506061110f9ed0179cedfe3e.RDPDisableExternalSessionPasswordAutoFill = value;
					DidChangeValue("rDPDisableExternalSessionPasswordAutoFill");
					OnPropertyChanged("rDPDisableExternalSessionPasswordAutoFill");
				}
			}
		}

		[Export("rDPDisableRunDialogCheck")]
		public bool RDPDisableRunDialogCheck {
			// Falls back to false when the backing object is missing, like every bool here.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RDPDisableRunDialogCheck);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPDisableRunDialogCheck != value) {
					WillChangeValue("rDPDisableRunDialogCheck");
					c243c40e8506061110f9ed0179cedfe3e.RDPDisableRunDialogCheck = value;
					DidChangeValue("rDPDisableRunDialogCheck");
					OnPropertyChanged("rDPDisableRunDialogCheck");
				}
			}
		}

		[Export("rDPEnableExternalSessionCertificateValidation")]
		public bool RDPEnableExternalSessionCertificateValidation {
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RDPEnableExternalSessionCertificateValidation);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPEnableExternalSessionCertificateValidation != value) {
					WillChangeValue("rDPEnableExternalSessionCertificateValidation");
					c243c40e8506061110f9ed0179cedfe3e.RDPEnableExternalSessionCertificateValidation = value;
					DidChangeValue("rDPEnableExternalSessionCertificateValidation");
					OnPropertyChanged("rDPEnableExternalSessionCertificateValidation");
				}
			}
		}

		[Export("rDPKeyboardLayout")]
		public string RDPKeyboardLayout {
			// A null stored layout reads as "", while an absent backing object gives null.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.RDPKeyboardLayout == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.RDPKeyboardLayout;
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPKeyboardLayout != value) {
					WillChangeValue("rDPKeyboardLayout");
					c243c40e8506061110f9ed0179cedfe3e.RDPKeyboardLayout = value;
					DidChangeValue("rDPKeyboardLayout");
					OnPropertyChanged("rDPKeyboardLayout");
				}
			}
		}

		[Export("rDPLogOffDisableOnMultipleSelection")]
		public bool RDPLogOffDisableOnMultipleSelection {
			// Same value-type rule: false when no backing object is assigned.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RDPLogOffDisableOnMultipleSelection);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPLogOffDisableOnMultipleSelection != value) {
					WillChangeValue("rDPLogOffDisableOnMultipleSelection");
					c243c40e8506061110f9ed0179cedfe3e.RDPLogOffDisableOnMultipleSelection = value;
					DidChangeValue("rDPLogOffDisableOnMultipleSelection");
					OnPropertyChanged("rDPLogOffDisableOnMultipleSelection");
				}
			}
		}

		[Export("rDPLogOffWhenDisconnecting")]
		public bool RDPLogOffWhenDisconnecting {
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RDPLogOffWhenDisconnecting);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPLogOffWhenDisconnecting != value) {
					WillChangeValue("rDPLogOffWhenDisconnecting");
					c243c40e8506061110f9ed0179cedfe3e.RDPLogOffWhenDisconnecting = value;
					DidChangeValue("rDPLogOffWhenDisconnecting");
					OnPropertyChanged("rDPLogOffWhenDisconnecting");
				}
			}
		}

		[Export("rDPOpenPromptCredentialHandleByHost")]
		public bool RDPOpenPromptCredentialHandleByHost {
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RDPOpenPromptCredentialHandleByHost);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPOpenPromptCredentialHandleByHost != value) {
					WillChangeValue("rDPOpenPromptCredentialHandleByHost");
					c243c40e8506061110f9ed0179cedfe3e.RDPOpenPromptCredentialHandleByHost = value;
					DidChangeValue("rDPOpenPromptCredentialHandleByHost");
					OnPropertyChanged("rDPOpenPromptCredentialHandleByHost");
				}
			}
		}

		[Export("rDPReconnectOnWorkAreaMonitorChange")]
		public bool RDPReconnectOnWorkAreaMonitorChange {
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RDPReconnectOnWorkAreaMonitorChange);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPReconnectOnWorkAreaMonitorChange != value) {
					WillChangeValue("rDPReconnectOnWorkAreaMonitorChange");
					c243c40e8506061110f9ed0179cedfe3e.RDPReconnectOnWorkAreaMonitorChange = value;
					DidChangeValue("rDPReconnectOnWorkAreaMonitorChange");
					OnPropertyChanged("rDPReconnectOnWorkAreaMonitorChange");
				}
			}
		}

		[Export("rDPTestReachabilityBeforeConnect")]
		public bool RDPTestReachabilityBeforeConnect {
			// Falls back to false when the backing object is missing.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RDPTestReachabilityBeforeConnect);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RDPTestReachabilityBeforeConnect != value) {
					WillChangeValue("rDPTestReachabilityBeforeConnect");
					c243c40e8506061110f9ed0179cedfe3e.RDPTestReachabilityBeforeConnect = value;
					DidChangeValue("rDPTestReachabilityBeforeConnect");
					OnPropertyChanged("rDPTestReachabilityBeforeConnect");
				}
			}
		}

		[Export("reconnectOnDoubleClick")]
		public bool ReconnectOnDoubleClick {
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.ReconnectOnDoubleClick);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.ReconnectOnDoubleClick != value) {
					WillChangeValue("reconnectOnDoubleClick");
					c243c40e8506061110f9ed0179cedfe3e.ReconnectOnDoubleClick = value;
					DidChangeValue("reconnectOnDoubleClick");
					OnPropertyChanged("reconnectOnDoubleClick");
				}
			}
		}

		[Export("redirectCrmToStaging")]
		public bool RedirectCrmToStaging {
			// Each Redirect flag is an independent key; setting one notifies only its own
			// observers.
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RedirectCrmToStaging);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RedirectCrmToStaging != value) {
					WillChangeValue("redirectCrmToStaging");
					c243c40e8506061110f9ed0179cedfe3e.RedirectCrmToStaging = value;
					DidChangeValue("redirectCrmToStaging");
					OnPropertyChanged("redirectCrmToStaging");
				}
			}
		}

		[Export("redirectStoreToStaging")]
		public bool RedirectStoreToStaging {
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RedirectStoreToStaging);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RedirectStoreToStaging != value) {
					WillChangeValue("redirectStoreToStaging");
					c243c40e8506061110f9ed0179cedfe3e.RedirectStoreToStaging = value;
					DidChangeValue("redirectStoreToStaging");
					OnPropertyChanged("redirectStoreToStaging");
				}
			}
		}

		[Export("refreshBeforeEdit")]
		public bool RefreshBeforeEdit {
			get => ( c243c40e8506061110f9ed0179cedfe3e is null ? default(bool) : c243c40e8506061110f9ed0179cedfe3e.RefreshBeforeEdit);
			set {
				if (c243c40e8506061110f9ed0179cedfe3e.RefreshBeforeEdit != value) {
					WillChangeValue("refreshBeforeEdit");
					c243c40e8506061110f9ed0179cedfe3e.RefreshBeforeEdit = value;
					DidChangeValue("refreshBeforeEdit");
					OnPropertyChanged("refreshBeforeEdit");
				}
			}
		}

		[Export("registrationEmail")]
		public string RegistrationEmail {
			// The address is returned as stored, with null mapped to "" and no format check in
			// this accessor.
			get => c243c40e8506061110f9ed0179cedfe3e is null ? null : c243c40e8506061110f9ed0179cedfe3e.RegistrationEmail == null ? string.Empty : c243c40e8506061110f9ed0179cedfe3e.RegistrationEmail;
			set {
				// Writing null over a stored "" counts as a change, because null != "" is true,
				// and so does writing "" over a stored null.
				if (c243c40e8506061110f9ed0179cedfe3e.RegistrationEmail != value) {
					WillChangeValue("registrationEmail");
					c243c40e8506061110f9ed0179cedfe3e.RegistrationEmail = value;
					DidChangeValue("registrationEmail");
					OnPropertyChanged("registrationEmail");
				}
			}
		}

	}
}
