/*
 * Exposes the settings of one Option object to Cocoa key-value bindings, so that macOS controls
 * can read and write each setting by a string key. Each property is exported under a
 * lowerCamelCase key and forwards to the Option member of the same name. Getters fall back to
 * false, 0 or null when no Option is held. Setters write through only when the new value differs
 * from the stored one. Each write sits between WillChangeValue and DidChangeValue with the
 * exported key, so key-value observers see it, and is then followed by OnPropertyChanged with that
 * same key. All of these properties share the single _option field and keep no value of their own.
 */
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Business.Macros;
using Daldevel.RemoteDesktopManager.Business.Otps.Edits;
using Daldevel.RemoteDesktopManager.DotNet.Ssh.Options;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.DotNet;
using Daldevel.RemoteDesktopManager.Business.ThirdParties.ITerm;
using Daldevel.RemoteDesktopManager.Business.Shortcuts;
using Daldevel.RemoteDesktopManager.Business.Extensions;
using Daldevel.RemoteDesktopManager.Business.Themes;
using Daldevel.RemoteDesktopManager.Business.Themes.Sessions;

namespace Client.Scaffolds
{
    public partial class OptionModel : NSObject
    {    
        /// <summary>
        /// The Option behind every property in this part of the class; a null value here makes each
        /// getter return its default instead of reading from it.
        /// </summary>
        private Option _option;

        #region Getters/Setters

        /// <summary>
        /// The Export name is the key that bindings and key-value observing use. It must match,
        /// character for character, the string passed to WillChangeValue, DidChangeValue and
        /// OnPropertyChanged below, or observers bound to the key miss the change.
        /// </summary>
        [Export ("includeGroupContentInFilter")]
        public bool IncludeGroupContentInFilter
        {
			get
			{
				// With no Option this reads as false, so a bound control gets a plain value
				// instead of an exception from reading through a null reference.
				return _option == null ? false : _option.IncludeGroupContentInFilter;
			}
			set
			{
				// The equality test means that assigning the value already stored sends no
				// notifications at all. Assigning true over false sends all three notifications
				// exactly once.
				if (_option.IncludeGroupContentInFilter != value)
				{
					// The assignment must sit between these two calls. KVO takes the old value at
					// WillChangeValue and the new one at DidChangeValue, so moving the assignment
					// outside the pair would give observers the wrong before or after value.
					WillChangeValue("includeGroupContentInFilter");
				    _option.IncludeGroupContentInFilter = value;
					DidChangeValue("includeGroupContentInFilter");
				    // Raised last, once the stored value and the KVO notifications are both
				    // complete, so any handler that reads the property back gets the new value.
				    OnPropertyChanged("includeGroupContentInFilter");
				}
			}
		}

        [Export ("includeGroupInFilter")]
        public bool IncludeGroupInFilter
        {
			get
			{
				// Trace: with _option null the result is false; with an Option whose
				// IncludeGroupInFilter is true the result is true, read straight through with no
				// caching.
				return _option == null ? false : _option.IncludeGroupInFilter;
			}
			set
			{
				if (_option.IncludeGroupInFilter != value)
				{
					WillChangeValue("includeGroupInFilter");
				    _option.IncludeGroupInFilter = value;
					DidChangeValue("includeGroupInFilter");
				    OnPropertyChanged("includeGroupInFilter");
				}
			}
		}

        [Export ("includeHostInFilter")]
        public bool IncludeHostInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeHostInFilter;
			}
			set
			{
				// Same notify-on-change rule as the flags above; the comparison is against the
				// stored Option member, not a local copy, so every change made directly on the
				// Option is taken into account.
				if (_option.IncludeHostInFilter != value)
				{
					WillChangeValue("includeHostInFilter");
				    _option.IncludeHostInFilter = value;
					DidChangeValue("includeHostInFilter");
				    OnPropertyChanged("includeHostInFilter");
				}
			}
		}

        [Export ("includeInformationDomainInFilter")]
        public bool IncludeInformationDomainInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeInformationDomainInFilter;
			}
			set
			{
				if (_option.IncludeInformationDomainInFilter != value)
				{
					// The key string here is the same as the exported name on this property, which
					// keeps the KVO pair and the binding in step.
					WillChangeValue("includeInformationDomainInFilter");
				    _option.IncludeInformationDomainInFilter = value;
					DidChangeValue("includeInformationDomainInFilter");
				    OnPropertyChanged("includeInformationDomainInFilter");
				}
			}
		}

        [Export ("includeInformationIPInFilter")]
        public bool IncludeInformationIPInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeInformationIPInFilter;
			}
			set
			{
				if (_option.IncludeInformationIPInFilter != value)
				{
					// The abbreviation IP is capitalised in both the key and the Option member, so
					// a binding must spell the key exactly as exported.
					WillChangeValue("includeInformationIPInFilter");
				    _option.IncludeInformationIPInFilter = value;
					DidChangeValue("includeInformationIPInFilter");
				    OnPropertyChanged("includeInformationIPInFilter");
				}
			}
		}

        [Export ("includeInformationNotesInFilter")]
        public bool IncludeInformationNotesInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeInformationNotesInFilter;
			}
			set
			{
				// The setter does its own comparison before notifying, so writing back the value
				// just read from the getter produces no change events.
				if (_option.IncludeInformationNotesInFilter != value)
				{
					WillChangeValue("includeInformationNotesInFilter");
				    _option.IncludeInformationNotesInFilter = value;
					DidChangeValue("includeInformationNotesInFilter");
				    OnPropertyChanged("includeInformationNotesInFilter");
				}
			}
		}

        [Export ("includeInformationSiteInFilter")]
        public bool IncludeInformationSiteInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeInformationSiteInFilter;
			}
			set
			{
				if (_option.IncludeInformationSiteInFilter != value)
				{
					WillChangeValue("includeInformationSiteInFilter");
				    _option.IncludeInformationSiteInFilter = value;
					DidChangeValue("includeInformationSiteInFilter");
				    OnPropertyChanged("includeInformationSiteInFilter");
				}
			}
		}

        [Export ("includeKeywordInFilter")]
        public bool IncludeKeywordInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeKeywordInFilter;
			}
			set
			{
				// The getter and setter both go through the same _option reference, so a value set
				// here is visible at once to any other code holding that Option.
				if (_option.IncludeKeywordInFilter != value)
				{
					WillChangeValue("includeKeywordInFilter");
				    _option.IncludeKeywordInFilter = value;
					DidChangeValue("includeKeywordInFilter");
				    OnPropertyChanged("includeKeywordInFilter");
				}
			}
		}

        /// <summary>
        /// The key contains "Only" twice and is used with that exact spelling in all four places in
        /// this property; a binding using another spelling would not match.
        /// </summary>
        [Export ("includeOnlyFavoriteOnlyInFilter")]
        public bool IncludeOnlyFavoriteOnlyInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeOnlyFavoriteOnlyInFilter;
			}
			set
			{
				if (_option.IncludeOnlyFavoriteOnlyInFilter != value)
				{
					WillChangeValue("includeOnlyFavoriteOnlyInFilter");
				    _option.IncludeOnlyFavoriteOnlyInFilter = value;
					DidChangeValue("includeOnlyFavoriteOnlyInFilter");
				    OnPropertyChanged("includeOnlyFavoriteOnlyInFilter");
				}
			}
		}

        [Export ("includePhoneInFilter")]
        public bool IncludePhoneInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludePhoneInFilter;
			}
			set
			{
				// Each Include…InFilter flag is independent, so setting one raises notifications
				// for its own key only and leaves the others unchanged.
				if (_option.IncludePhoneInFilter != value)
				{
					WillChangeValue("includePhoneInFilter");
				    _option.IncludePhoneInFilter = value;
					DidChangeValue("includePhoneInFilter");
				    OnPropertyChanged("includePhoneInFilter");
				}
			}
		}

        [Export ("includeSerialInFilter")]
        public bool IncludeSerialInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeSerialInFilter;
			}
			set
			{
				if (_option.IncludeSerialInFilter != value)
				{
					WillChangeValue("includeSerialInFilter");
				    _option.IncludeSerialInFilter = value;
					DidChangeValue("includeSerialInFilter");
				    OnPropertyChanged("includeSerialInFilter");
				}
			}
		}

        [Export ("includeServiceTagInFilter")]
        public bool IncludeServiceTagInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeServiceTagInFilter;
			}
			set
			{
				if (_option.IncludeServiceTagInFilter != value)
				{
					WillChangeValue("includeServiceTagInFilter");
				    _option.IncludeServiceTagInFilter = value;
					DidChangeValue("includeServiceTagInFilter");
				    OnPropertyChanged("includeServiceTagInFilter");
				}
			}
		}

        [Export ("includeSessionsInFilter")]
        public bool IncludeSessionsInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeSessionsInFilter;
			}
			set
			{
				// For a bool flag only two transitions notify, false to true and true to false;
				// repeated writes of the same value are silent.
				if (_option.IncludeSessionsInFilter != value)
				{
					WillChangeValue("includeSessionsInFilter");
				    _option.IncludeSessionsInFilter = value;
					DidChangeValue("includeSessionsInFilter");
				    OnPropertyChanged("includeSessionsInFilter");
				}
			}
		}

        [Export ("includeSessionToolsInFilter")]
        public bool IncludeSessionToolsInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeSessionToolsInFilter;
			}
			set
			{
				if (_option.IncludeSessionToolsInFilter != value)
				{
					WillChangeValue("includeSessionToolsInFilter");
				    _option.IncludeSessionToolsInFilter = value;
					DidChangeValue("includeSessionToolsInFilter");
				    OnPropertyChanged("includeSessionToolsInFilter");
				}
			}
		}

        [Export ("includeShortcutsInFilter")]
        public bool IncludeShortcutsInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeShortcutsInFilter;
			}
			set
			{
				if (_option.IncludeShortcutsInFilter != value)
				{
					WillChangeValue("includeShortcutsInFilter");
				    _option.IncludeShortcutsInFilter = value;
					DidChangeValue("includeShortcutsInFilter");
				    OnPropertyChanged("includeShortcutsInFilter");
				}
			}
		}

        [Export ("includeStateInFilter")]
        public bool IncludeStateInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeStateInFilter;
			}
			set
			{
				if (_option.IncludeStateInFilter != value)
				{
					WillChangeValue("includeStateInFilter");
				    _option.IncludeStateInFilter = value;
					DidChangeValue("includeStateInFilter");
				    OnPropertyChanged("includeStateInFilter");
				}
			}
		}

        /// <summary>
        /// This flag governs a report rather than a filter, but it follows the same false fallback
        /// and the same change-only notification sequence.
        /// </summary>
        [Export ("includeStatusMessageInReport")]
        public bool IncludeStatusMessageInReport
        {
			get
			{
				return _option == null ? false : _option.IncludeStatusMessageInReport;
			}
			set
			{
				if (_option.IncludeStatusMessageInReport != value)
				{
					WillChangeValue("includeStatusMessageInReport");
				    _option.IncludeStatusMessageInReport = value;
					DidChangeValue("includeStatusMessageInReport");
				    OnPropertyChanged("includeStatusMessageInReport");
				}
			}
		}

        [Export ("includeSubConnectionsInFilter")]
        public bool IncludeSubConnectionsInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeSubConnectionsInFilter;
			}
			set
			{
				if (_option.IncludeSubConnectionsInFilter != value)
				{
					WillChangeValue("includeSubConnectionsInFilter");
				    _option.IncludeSubConnectionsInFilter = value;
					DidChangeValue("includeSubConnectionsInFilter");
				    OnPropertyChanged("includeSubConnectionsInFilter");
				}
			}
		}

        [Export ("includeSyncInFilter")]
        public bool IncludeSyncInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeSyncInFilter;
			}
			set
			{
				if (_option.IncludeSyncInFilter != value)
				{
					WillChangeValue("includeSyncInFilter");
				    _option.IncludeSyncInFilter = value;
					DidChangeValue("includeSyncInFilter");
				    OnPropertyChanged("includeSyncInFilter");
				}
			}
		}

        [Export ("includeTypeInFilter")]
        public bool IncludeTypeInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeTypeInFilter;
			}
			set
			{
				// The order Will, assign, Did, then OnPropertyChanged is the same in every setter
				// here and should be kept when adding a setting.
				if (_option.IncludeTypeInFilter != value)
				{
					WillChangeValue("includeTypeInFilter");
				    _option.IncludeTypeInFilter = value;
					DidChangeValue("includeTypeInFilter");
				    OnPropertyChanged("includeTypeInFilter");
				}
			}
		}

        [Export ("includeUrlInFilter")]
        public bool IncludeUrlInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeUrlInFilter;
			}
			set
			{
				if (_option.IncludeUrlInFilter != value)
				{
					WillChangeValue("includeUrlInFilter");
				    _option.IncludeUrlInFilter = value;
					DidChangeValue("includeUrlInFilter");
				    OnPropertyChanged("includeUrlInFilter");
				}
			}
		}

        [Export ("includeUserNameInFilter")]
        public bool IncludeUserNameInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeUserNameInFilter;
			}
			set
			{
				if (_option.IncludeUserNameInFilter != value)
				{
					WillChangeValue("includeUserNameInFilter");
				    _option.IncludeUserNameInFilter = value;
					DidChangeValue("includeUserNameInFilter");
				    OnPropertyChanged("includeUserNameInFilter");
				}
			}
		}

        [Export ("includeVPNInFilter")]
        public bool IncludeVPNInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeVPNInFilter;
			}
			set
			{
				if (_option.IncludeVPNInFilter != value)
				{
					// VPN is capitalised in both the key and the Option member, matching the
					// exported name.
					WillChangeValue("includeVPNInFilter");
				    _option.IncludeVPNInFilter = value;
					DidChangeValue("includeVPNInFilter");
				    OnPropertyChanged("includeVPNInFilter");
				}
			}
		}

        [Export ("includeWorkPhoneInFilter")]
        public bool IncludeWorkPhoneInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeWorkPhoneInFilter;
			}
			set
			{
				if (_option.IncludeWorkPhoneInFilter != value)
				{
					WillChangeValue("includeWorkPhoneInFilter");
				    _option.IncludeWorkPhoneInFilter = value;
					DidChangeValue("includeWorkPhoneInFilter");
				    OnPropertyChanged("includeWorkPhoneInFilter");
				}
			}
		}

        [Export ("includeZipCodeInFilter")]
        public bool IncludeZipCodeInFilter
        {
			get
			{
				return _option == null ? false : _option.IncludeZipCodeInFilter;
			}
			set
			{
				if (_option.IncludeZipCodeInFilter != value)
				{
					WillChangeValue("includeZipCodeInFilter");
				    _option.IncludeZipCodeInFilter = value;
					DidChangeValue("includeZipCodeInFilter");
				    OnPropertyChanged("includeZipCodeInFilter");
				}
			}
		}

        [Export ("isOnlineVPNPacketCount")]
        public int IsOnlineVPNPacketCount
        {
			get
			{
				// Numeric settings fall back to 0 rather than false when no Option is present.
				return _option == null ? 0 : _option.IsOnlineVPNPacketCount;
			}
			set
			{
				// Integer comparison: setting 5 when 5 is stored sends nothing; setting 6 sends
				// WillChangeValue, DidChangeValue and OnPropertyChanged once each.
				if (_option.IsOnlineVPNPacketCount != value)
				{
					WillChangeValue("isOnlineVPNPacketCount");
				    _option.IsOnlineVPNPacketCount = value;
					DidChangeValue("isOnlineVPNPacketCount");
				    OnPropertyChanged("isOnlineVPNPacketCount");
				}
			}
		}

        [Export ("keePassDelay")]
        public int KeePassDelay
        {
			get
			{
				// The value passes through unchanged in both directions; no range check or
				// conversion is done in this property.
				return _option == null ? 0 : _option.KeePassDelay;
			}
			set
			{
				if (_option.KeePassDelay != value)
				{
					WillChangeValue("keePassDelay");
				    _option.KeePassDelay = value;
					DidChangeValue("keePassDelay");
				    OnPropertyChanged("keePassDelay");
				}
			}
		}

        [Export ("keePassInstallationPath")]
        public string KeePassInstallationPath
        {
			get
			{
				// This is the only getter whose two empty cases differ: it returns null when there
				// is no Option, but an empty string when there is an Option with no path.
				if (_option == null) { return null; }
				// Trace: an Option with a null path yields an empty string; a stored path comes
				// back as the same text, because ToString on a string returns that string.
				return _option.KeePassInstallationPath == null ? string.Empty : _option.KeePassInstallationPath.ToString();
			}
			set
			{
				// The comparison is against the raw stored value, not the getter's result.
				// Assigning an empty string over a null path therefore counts as a change, sends
				// notifications and stores the empty string.
				if (_option.KeePassInstallationPath != value)
				{
					WillChangeValue("keePassInstallationPath");
				    // The value is stored as given, including null, so a later get on this Option
				    // turns that null into an empty string.
				    _option.KeePassInstallationPath = value;
					DidChangeValue("keePassInstallationPath");
				    OnPropertyChanged("keePassInstallationPath");
				}
			}
		}

        [Export ("keePassUseCustomCredentials")]
        public bool KeePassUseCustomCredentials
        {
			get
			{
				// Follows the same false fallback and notify-on-change rule as the filter flags,
				// although it belongs with the KeePass settings above it.
				return _option == null ? false : _option.KeePassUseCustomCredentials;
			}
			set
			{
				if (_option.KeePassUseCustomCredentials != value)
				{
					WillChangeValue("keePassUseCustomCredentials");
				    _option.KeePassUseCustomCredentials = value;
					DidChangeValue("keePassUseCustomCredentials");
				    OnPropertyChanged("keePassUseCustomCredentials");
				}
			}
		}

        [Export ("keepOpenedOnDisconnectPingWait")]
        public int KeepOpenedOnDisconnectPingWait
        {
			get
			{
				// This falls back to 0 when no Option is held and otherwise returns the stored
				// integer without any conversion.
				return _option == null ? 0 : _option.KeepOpenedOnDisconnectPingWait;
			}
			set
			{
				// Writes that repeat the stored number raise no notifications, so bindings that
				// push the same value again stay silent.
				if (_option.KeepOpenedOnDisconnectPingWait != value)
				{
					WillChangeValue("keepOpenedOnDisconnectPingWait");
				    _option.KeepOpenedOnDisconnectPingWait = value;
					DidChangeValue("keepOpenedOnDisconnectPingWait");
				    OnPropertyChanged("keepOpenedOnDisconnectPingWait");
				}
			}
		}
        #endregion
    }
}
