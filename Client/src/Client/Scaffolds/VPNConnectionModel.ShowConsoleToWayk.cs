/*
 * Exposes the VPN settings held by c52f5a4b5da7c853b8068889fe9dc3069 to Cocoa key-value coding
 * under the camelCase keys named in each Export attribute, so AppKit bindings can read and write
 * them. Every getter falls back to a default when c52f5a4b5da7c853b8068889fe9dc3069 is null: null
 * for strings, false for bools and 0 for ints, and string getters also turn a stored null into an
 * empty string. Each setter compares the incoming value with the stored one and, only when they
 * differ, wraps the assignment in WillChangeValue and DidChangeValue for the same key, then calls
 * OnPropertyChanged with the C# property name. VPNName has only a getter, so bindings can read it
 * but not write it.
 */
using CommonKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using AppKit;

namespace Client.Scaffolds
{
    public partial class VPNConnectionModel : NSObject
    {

        /// <summary>
        /// The string in Export is the key that Cocoa bindings and observers use, and the setter
        /// passes that same string to WillChangeValue and DidChangeValue. If a key is renamed in
        /// one place but not the others, observers of the exported key stop being told about
        /// changes.
        /// </summary>
        [Export("showConsoleError")] public bool ShowConsoleError
        {
            get
            {
                // When c52f5a4b5da7c853b8068889fe9dc3069 is null the getter returns false instead
                // of throwing, so a bound checkbox shows unchecked. A caller cannot tell whether
                // the object is missing or holds false.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.ShowConsoleError;
            }
            set
            {
                // The setter reads c52f5a4b5da7c853b8068889fe9dc3069 with no null check, so the
                // object must be assigned before any value is written. The equality test
                // suppresses notifications for no-op writes: setting true when the stored value is
                // already true changes nothing and fires nothing.
                if(c52f5a4b5da7c853b8068889fe9dc3069.ShowConsoleError != value)
                {
                    // WillChangeValue must come before the assignment so key-value observers can
                    // capture the old value. Calling it after the write would report the new value
                    // as both old and new.
                    WillChangeValue("showConsoleError");
                    c52f5a4b5da7c853b8068889fe9dc3069.ShowConsoleError = value;
                    // DidChangeValue closes the pair opened by WillChangeValue for the same key.
                    // Both calls must use an identical key string, and neither may be skipped or
                    // the observers' change bookkeeping for this key goes out of balance.
                    DidChangeValue("showConsoleError");
                    // The key-value notifications use the exported camelCase key, while
                    // OnPropertyChanged receives the PascalCase C# name, so listeners on each side
                    // must subscribe by their own spelling.
                    OnPropertyChanged("ShowConsoleError");
                }
            }
        }

        [Export("sonicDomain")] public string SonicDomain
        {
            get
            {
                // The nested ternary gives three outcomes. With no object the result is null. With
                // an object whose SonicDomain is null the result is an empty string, and otherwise
                // it is the stored text. A text field bound here therefore shows blank rather than
                // nil for an unset domain.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.SonicDomain == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.SonicDomain);
            }
            set
            {
                // String != in C# compares contents, so two separate "corp" instances count as
                // equal and no notification fires. Null and empty string differ, though. If
                // SonicDomain is stored as null, the getter shows "", and a binding writes that ""
                // back, the test sees null != "", stores "" and raises all three notifications
                // even though the displayed value did not change.
                if(c52f5a4b5da7c853b8068889fe9dc3069.SonicDomain != value)
                {
                    WillChangeValue("sonicDomain");
                    c52f5a4b5da7c853b8068889fe9dc3069.SonicDomain = value;
                    DidChangeValue("sonicDomain");
                    OnPropertyChanged("SonicDomain");
                }
            }
        }

        [Export("sonicPassword")] public string SonicPassword
        {
            get
            {
                // The password is returned exactly as stored on c52f5a4b5da7c853b8068889fe9dc3069.
                // Only null is mapped to an empty string, and no masking happens in this getter.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.SonicPassword == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.SonicPassword);
            }
            set
            {
                // A password write follows the same path as any other string, including the
                // null-to-empty case where a stored null is replaced by "" on the first write-back
                // from a binding.
                if(c52f5a4b5da7c853b8068889fe9dc3069.SonicPassword != value)
                {
                    WillChangeValue("sonicPassword");
                    c52f5a4b5da7c853b8068889fe9dc3069.SonicPassword = value;
                    DidChangeValue("sonicPassword");
                    OnPropertyChanged("SonicPassword");
                }
            }
        }

        [Export("sonicProfile")] public string SonicProfile
        {
            get
            {
                // SonicProfile uses the same null handling as the other string getters: null for a
                // missing object and "" for a missing value.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.SonicProfile == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.SonicProfile);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.SonicProfile != value)
                {
                    WillChangeValue("sonicProfile");
                    c52f5a4b5da7c853b8068889fe9dc3069.SonicProfile = value;
                    DidChangeValue("sonicProfile");
                    OnPropertyChanged("SonicProfile");
                }
            }
        }

        [Export("sonicRealm")] public string SonicRealm
        {
            get
            {
                // SonicRealm is read straight from the object's property of the same name, with no
                // trimming or validation here.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.SonicRealm == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.SonicRealm);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.SonicRealm != value)
                {
                    WillChangeValue("sonicRealm");
                    c52f5a4b5da7c853b8068889fe9dc3069.SonicRealm = value;
                    DidChangeValue("sonicRealm");
                    OnPropertyChanged("SonicRealm");
                }
            }
        }

        [Export("sonicServer")] public string SonicServer
        {
            get
            {
                // SonicServer is passed through unchanged. The getter does not check whether the
                // text is a valid host name.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.SonicServer == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.SonicServer);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.SonicServer != value)
                {
                    WillChangeValue("sonicServer");
                    c52f5a4b5da7c853b8068889fe9dc3069.SonicServer = value;
                    DidChangeValue("sonicServer");
                    OnPropertyChanged("SonicServer");
                }
            }
        }

        [Export("sonicUserName")] public string SonicUserName
        {
            get
            {
                // SonicUserName is a separate stored value from UserName further down. Writing one
                // raises notifications only for its own key, not for the other.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.SonicUserName == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.SonicUserName);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.SonicUserName != value)
                {
                    WillChangeValue("sonicUserName");
                    c52f5a4b5da7c853b8068889fe9dc3069.SonicUserName = value;
                    DidChangeValue("sonicUserName");
                    OnPropertyChanged("SonicUserName");
                }
            }
        }

        [Export("sonicWaitTime")] public int SonicWaitTime
        {
            get
            {
                // The getter returns 0 when there is no object, and 0 can also be a stored value,
                // so the two cases look the same to a binding.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? 0 : c52f5a4b5da7c853b8068889fe9dc3069.SonicWaitTime;
            }
            set
            {
                // Integer writes are stored without any range check here. A negative wait time
                // such as -5 differs from a stored 0, so it is saved and announced like any other
                // value.
                if(c52f5a4b5da7c853b8068889fe9dc3069.SonicWaitTime != value)
                {
                    WillChangeValue("sonicWaitTime");
                    c52f5a4b5da7c853b8068889fe9dc3069.SonicWaitTime = value;
                    DidChangeValue("sonicWaitTime");
                    OnPropertyChanged("SonicWaitTime");
                }
            }
        }

        [Export("tunnelblickConfiguration")] public string TunnelblickConfiguration
        {
            get
            {
                // The configuration text is returned as one string. An unset value shows as "" to
                // bindings, so an empty editor cannot tell unset from deliberately blank.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.TunnelblickConfiguration == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.TunnelblickConfiguration);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.TunnelblickConfiguration != value)
                {
                    WillChangeValue("tunnelblickConfiguration");
                    c52f5a4b5da7c853b8068889fe9dc3069.TunnelblickConfiguration = value;
                    DidChangeValue("tunnelblickConfiguration");
                    OnPropertyChanged("TunnelblickConfiguration");
                }
            }
        }

        [Export("useAdapterToDetectOpened")] public bool UseAdapterToDetectOpened
        {
            get
            {
                // UseAdapterToDetectOpened reads false whenever c52f5a4b5da7c853b8068889fe9dc3069
                // is null, the same as an explicit false.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.UseAdapterToDetectOpened;
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.UseAdapterToDetectOpened != value)
                {
                    WillChangeValue("useAdapterToDetectOpened");
                    c52f5a4b5da7c853b8068889fe9dc3069.UseAdapterToDetectOpened = value;
                    DidChangeValue("useAdapterToDetectOpened");
                    OnPropertyChanged("UseAdapterToDetectOpened");
                }
            }
        }

        [Export("useCertificateOnly")] public bool UseCertificateOnly
        {
            get
            {
                // UseCertificateOnly follows the same rule: false when the object is missing,
                // otherwise the stored flag.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.UseCertificateOnly;
            }
            set
            {
                // Only a real change fires notifications, so toggling a checkbox back and forth
                // raises one pair of key-value calls and one OnPropertyChanged call per toggle.
                if(c52f5a4b5da7c853b8068889fe9dc3069.UseCertificateOnly != value)
                {
                    WillChangeValue("useCertificateOnly");
                    c52f5a4b5da7c853b8068889fe9dc3069.UseCertificateOnly = value;
                    DidChangeValue("useCertificateOnly");
                    OnPropertyChanged("UseCertificateOnly");
                }
            }
        }

        [Export("useConnectionManagerAdministratorKit")] public bool UseConnectionManagerAdministratorKit
        {
            get
            {
                // UseConnectionManagerAdministratorKit is exposed under a key identical to its
                // name apart from the lowercase first letter.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.UseConnectionManagerAdministratorKit;
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.UseConnectionManagerAdministratorKit != value)
                {
                    WillChangeValue("useConnectionManagerAdministratorKit");
                    c52f5a4b5da7c853b8068889fe9dc3069.UseConnectionManagerAdministratorKit = value;
                    DidChangeValue("useConnectionManagerAdministratorKit");
                    OnPropertyChanged("UseConnectionManagerAdministratorKit");
                }
            }
        }

        [Export("useDynamicPort")] public bool UseDynamicPort
        {
            get
            {
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.UseDynamicPort;
            }
            set
            {
                // Writing UseDynamicPort updates only this flag. No related values are changed or
                // announced by this setter.
                if(c52f5a4b5da7c853b8068889fe9dc3069.UseDynamicPort != value)
                {
                    WillChangeValue("useDynamicPort");
                    c52f5a4b5da7c853b8068889fe9dc3069.UseDynamicPort = value;
                    DidChangeValue("useDynamicPort");
                    OnPropertyChanged("UseDynamicPort");
                }
            }
        }

        [Export("useOverSecureGateway")] public bool UseOverSecureGateway
        {
            get
            {
                // UseOverSecureGateway reads as false without an object, so a binding shows the
                // option off until the object is assigned.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.UseOverSecureGateway;
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.UseOverSecureGateway != value)
                {
                    WillChangeValue("useOverSecureGateway");
                    c52f5a4b5da7c853b8068889fe9dc3069.UseOverSecureGateway = value;
                    DidChangeValue("useOverSecureGateway");
                    OnPropertyChanged("UseOverSecureGateway");
                }
            }
        }

        [Export("usePrivateLinkedSession")] public bool UsePrivateLinkedSession
        {
            get
            {
                // UsePrivateLinkedSession is a plain pass-through of the stored bool.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.UsePrivateLinkedSession;
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.UsePrivateLinkedSession != value)
                {
                    WillChangeValue("usePrivateLinkedSession");
                    c52f5a4b5da7c853b8068889fe9dc3069.UsePrivateLinkedSession = value;
                    DidChangeValue("usePrivateLinkedSession");
                    OnPropertyChanged("UsePrivateLinkedSession");
                }
            }
        }

        [Export("userName")] public string UserName
        {
            get
            {
                // UserName follows the same mapping as the Sonic strings, with null when the
                // object is missing and "" when the stored name is missing.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.UserName == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.UserName);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.UserName != value)
                {
                    WillChangeValue("userName");
                    c52f5a4b5da7c853b8068889fe9dc3069.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged("UserName");
                }
            }
        }

        [Export("useTaskkillToClose")] public bool UseTaskkillToClose
        {
            get
            {
                // UseTaskkillToClose is a plain pass-through, defaulting to false when the object
                // is null.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.UseTaskkillToClose;
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.UseTaskkillToClose != value)
                {
                    WillChangeValue("useTaskkillToClose");
                    c52f5a4b5da7c853b8068889fe9dc3069.UseTaskkillToClose = value;
                    DidChangeValue("useTaskkillToClose");
                    OnPropertyChanged("UseTaskkillToClose");
                }
            }
        }

        [Export("useUnifiedVPN")] public bool UseUnifiedVPN
        {
            get
            {
                // UseUnifiedVPN reads false without an object, the same as the other bool getters.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? false : c52f5a4b5da7c853b8068889fe9dc3069.UseUnifiedVPN;
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.UseUnifiedVPN != value)
                {
                    WillChangeValue("useUnifiedVPN");
                    c52f5a4b5da7c853b8068889fe9dc3069.UseUnifiedVPN = value;
                    DidChangeValue("useUnifiedVPN");
                    OnPropertyChanged("UseUnifiedVPN");
                }
            }
        }

        /// <summary>
        /// The exported key lowercases only the first letter, giving vPNCredentialConnectionID. Any
        /// binding or observer must use exactly that spelling, not vpnCredentialConnectionID.
        /// </summary>
        [Export("vPNCredentialConnectionID")] public string VPNCredentialConnectionID
        {
            get
            {
                // The ID is returned as text with null mapped to "", so a caller checking for "no
                // linked credential" should test for an empty string as well as null.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.VPNCredentialConnectionID == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.VPNCredentialConnectionID);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.VPNCredentialConnectionID != value)
                {
                    WillChangeValue("vPNCredentialConnectionID");
                    c52f5a4b5da7c853b8068889fe9dc3069.VPNCredentialConnectionID = value;
                    DidChangeValue("vPNCredentialConnectionID");
                    OnPropertyChanged("VPNCredentialConnectionID");
                }
            }
        }

        [Export("vPNGroupName")] public string VPNGroupName
        {
            get
            {
                // VPNGroupName uses the same vPN-prefixed key spelling as the other VPN
                // properties.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.VPNGroupName == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.VPNGroupName);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.VPNGroupName != value)
                {
                    WillChangeValue("vPNGroupName");
                    c52f5a4b5da7c853b8068889fe9dc3069.VPNGroupName = value;
                    DidChangeValue("vPNGroupName");
                    OnPropertyChanged("VPNGroupName");
                }
            }
        }

        [Export("vPNLinkMacID")] public string VPNLinkMacID
        {
            get
            {
                // VPNLinkMacID and VPNLinkWindowsID are stored independently. Changing one does
                // not notify observers of the other.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.VPNLinkMacID == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.VPNLinkMacID);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.VPNLinkMacID != value)
                {
                    WillChangeValue("vPNLinkMacID");
                    c52f5a4b5da7c853b8068889fe9dc3069.VPNLinkMacID = value;
                    DidChangeValue("vPNLinkMacID");
                    OnPropertyChanged("VPNLinkMacID");
                }
            }
        }

        [Export("vPNLinkWindowsID")] public string VPNLinkWindowsID
        {
            get
            {
                // VPNLinkWindowsID follows the usual string mapping: null without an object, ""
                // for an unset value.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.VPNLinkWindowsID == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.VPNLinkWindowsID);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.VPNLinkWindowsID != value)
                {
                    WillChangeValue("vPNLinkWindowsID");
                    c52f5a4b5da7c853b8068889fe9dc3069.VPNLinkWindowsID = value;
                    DidChangeValue("vPNLinkWindowsID");
                    OnPropertyChanged("VPNLinkWindowsID");
                }
            }
        }

        /// <summary>
        /// This property has a getter only. Key-value coding cannot set it through this export, and
        /// nothing in this file raises change notifications for the vPNName key.
        /// </summary>
        [Export("vPNName")] public string VPNName
        {
            get
            {
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.VPNName == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.VPNName);
            }
        }

        [Export("vPNSafePassphrase")] public string VPNSafePassphrase
        {
            get
            {
                // The passphrase is returned as stored, with only a null value turned into "".
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.VPNSafePassphrase == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.VPNSafePassphrase);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.VPNSafePassphrase != value)
                {
                    WillChangeValue("vPNSafePassphrase");
                    c52f5a4b5da7c853b8068889fe9dc3069.VPNSafePassphrase = value;
                    DidChangeValue("vPNSafePassphrase");
                    OnPropertyChanged("VPNSafePassphrase");
                }
            }
        }

        [Export("vPNSafePassword")] public string VPNSafePassword
        {
            get
            {
                // VPNSafePassword is separate from SonicPassword. Each setter announces only its
                // own key.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.VPNSafePassword == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.VPNSafePassword);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.VPNSafePassword != value)
                {
                    WillChangeValue("vPNSafePassword");
                    c52f5a4b5da7c853b8068889fe9dc3069.VPNSafePassword = value;
                    DidChangeValue("vPNSafePassword");
                    OnPropertyChanged("VPNSafePassword");
                }
            }
        }

        [Export("waitInterval")] public int WaitInterval
        {
            get
            {
                // WaitInterval and SonicWaitTime are separate integers with separate keys. Both
                // default to 0 without an object and are stored without range checks.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? 0 : c52f5a4b5da7c853b8068889fe9dc3069.WaitInterval;
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.WaitInterval != value)
                {
                    WillChangeValue("waitInterval");
                    c52f5a4b5da7c853b8068889fe9dc3069.WaitInterval = value;
                    DidChangeValue("waitInterval");
                    OnPropertyChanged("WaitInterval");
                }
            }
        }

        [Export("waitVPNCustomMessage")] public string WaitVPNCustomMessage
        {
            get
            {
                // The custom wait message is passed through as text, and an unset message reads as
                // "" to bindings.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.WaitVPNCustomMessage == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.WaitVPNCustomMessage);
            }
            set
            {
                if(c52f5a4b5da7c853b8068889fe9dc3069.WaitVPNCustomMessage != value)
                {
                    WillChangeValue("waitVPNCustomMessage");
                    c52f5a4b5da7c853b8068889fe9dc3069.WaitVPNCustomMessage = value;
                    DidChangeValue("waitVPNCustomMessage");
                    OnPropertyChanged("WaitVPNCustomMessage");
                }
            }
        }

        [Export("waykBastionID")] public string WaykBastionID
        {
            get
            {
                // WaykBastionID uses the same string mapping, with null for a missing object and
                // "" for a missing ID.
                return c52f5a4b5da7c853b8068889fe9dc3069 == null ? null : (c52f5a4b5da7c853b8068889fe9dc3069.WaykBastionID == null ? string.Empty : c52f5a4b5da7c853b8068889fe9dc3069.WaykBastionID);
            }
            set
            {
                // As in every setter here, the object is dereferenced directly and notifications
                // fire only when the new ID differs from the stored one, in the order
                // WillChangeValue, assignment, DidChangeValue, OnPropertyChanged.
                if(c52f5a4b5da7c853b8068889fe9dc3069.WaykBastionID != value)
                {
                    WillChangeValue("waykBastionID");
                    c52f5a4b5da7c853b8068889fe9dc3069.WaykBastionID = value;
                    DidChangeValue("waykBastionID");
                    OnPropertyChanged("WaykBastionID");
                }
            }
        }

    }
}
