/*
 * Exposes a set of VPN and gateway connection settings to Cocoa key-value coding by wrapping the
 * object held in c99c100e8a4fcd7ab1ac51bd97262fb0e, with one exported property per setting. Every
 * getter reads straight through to that object, returns null or the type's default when no object
 * is attached, and turns a stored null string into an empty string. Every setter writes only when
 * the value actually changes. Each write is bracketed by WillChangeValue and DidChangeValue, and
 * OnPropertyChanged is then raised with a second key. All properties share the one wrapped object,
 * and it must be assigned before any setter runs.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class VPNConnectionMacModel : NSObject
    {
        /// <summary>
        /// The Export name is the Objective-C key that bindings and key-value coding use to find
        /// this property. Renaming the C# property leaves that key intact, but changing the
        /// exported string changes the key that bindings must refer to.
        /// </summary>
        [Export("sonicServer")]
        public string SonicServer
        {
            get
            {
                // A null here means no wrapped object is attached, and the getter returns null.
                // That keeps this case apart from the empty string returned below for an attached
                // object with no server stored.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                // A stored null is reported as an empty string, so a freshly attached object with
                // SonicServer unset reads as "" and bound controls receive a string rather than
                // nil.
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicServer == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicServer;
            }
            set
            {
                // The wrapped object is dereferenced here without a null check, so it must be
                // attached before any write. String inequality compares contents, so writing the
                // same text again does nothing. Writing "" over a stored null counts as a change
                // because null != "" is true: it stores "" and fires every notification, even
                // though the getter already showed "".
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicServer != value)
                {
                    // WillChangeValue must run before the assignment and DidChangeValue after it,
                    // both with the same key, so key-value observers can capture the old and the
                    // new value. Swapping them, or dropping either one, leaves observers with a
                    // missing or mismatched change. Observers hear of it only if this constant's
                    // string equals the key they observe.
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Se595b8e36d18e646cab56a56da84581f);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicServer = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Se595b8e36d18e646cab56a56da84581f);
                    // OnPropertyChanged is raised after both Cocoa notifications and with a
                    // different constant from the one above, so its listeners already read the
                    // stored value.
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Seeb15a7e2fec568f4dfafc9dccc33ae0);
                }
            }
        }

        [Export("sonicUserName")]
        public string SonicUserName
        {
            get
            {
                // This getter follows the same rules as SonicServer: null when no object is
                // attached, and "" when the object holds null.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicUserName == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicUserName;
            }
            set
            {
                // A change from "admin" to "Admin" counts as different because the comparison is
                // case-sensitive, so it is stored and notified.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicUserName != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Se06b78897e7f7b1393fc5e2b445380fa);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicUserName = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Se06b78897e7f7b1393fc5e2b445380fa);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S6877631d3cc94b52820296fb07bd7321);
                }
            }
        }

        [Export("sonicWaitTime")]
        public int SonicWaitTime
        {
            get
            {
                // Value-type settings have no empty-string step. With no wrapped object this
                // returns 0, which a caller cannot tell apart from a stored wait time of 0.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(int);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicWaitTime;
            }
            set
            {
                // The plain integer comparison decides whether anything happens. Setting 30 when
                // 30 is stored skips all three notifications, while setting 45 over 30 stores 45
                // and notifies. No range check is applied here, so negative values pass through to
                // the wrapped object unchanged.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicWaitTime != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sd2b117e055893145b97b4b34b69a1f03);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.SonicWaitTime = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sd2b117e055893145b97b4b34b69a1f03);
                    // Unlike every other setter in this class, the key passed to OnPropertyChanged
                    // comes from a method call with a numeric argument rather than from a
                    // constant, though the key-value key above is still a constant. Keep both keys
                    // in step if this setter is edited.
                    this.OnPropertyChanged(A.cd48ca04dd4dccf1be894a882c9925fe3.cdb4e4dafdd283303a7a2ae4ad7df810c(482568));
                }
            }
        }

        [Export("tunnelblickConfiguration")]
        public string TunnelblickConfiguration
        {
            get
            {
                // The configuration string passes through unchanged in both directions. Only the
                // null cases are rewritten: null when no object is attached, and "" when the
                // object holds null.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.TunnelblickConfiguration == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.TunnelblickConfiguration;
            }
            set
            {
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.TunnelblickConfiguration != value)
                {
                    // The same bracketing order applies here as in every setter. The key-value key
                    // and the OnPropertyChanged key are distinct constants and must not be
                    // swapped.
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sacc624cca9c71eff2776cd84434f4d4b);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.TunnelblickConfiguration = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sacc624cca9c71eff2776cd84434f4d4b);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S1dfb966b6ad26ce8b2d02b5dc1888b27);
                }
            }
        }

        [Export("useAdapterToDetectOpened")]
        public bool UseAdapterToDetectOpened
        {
            get
            {
                // With no wrapped object this reads false, the same as a stored false, so a
                // binding cannot detect a missing object from this flag alone.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(bool);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.UseAdapterToDetectOpened;
            }
            set
            {
                // Boolean comparison: flipping true to false stores and notifies, while sending
                // the current value again, as a checkbox binding may do, changes nothing and fires
                // no notification.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.UseAdapterToDetectOpened != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S08ffc9301abcccee5e49b462a9750e34);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.UseAdapterToDetectOpened = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S08ffc9301abcccee5e49b462a9750e34);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sf67a22221f1a55f6e2408e3eb72db821);
                }
            }
        }

        [Export("useCertificateOnly")]
        public bool UseCertificateOnly
        {
            get
            {
                // This returns false when no object is attached, matching the other boolean
                // getters.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(bool);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.UseCertificateOnly;
            }
            set
            {
                // Writes require an attached object, because the comparison reads through the
                // field before anything else.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.UseCertificateOnly != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sa40af4cd5b622908eb53d0d3ef4c6f2b);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.UseCertificateOnly = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sa40af4cd5b622908eb53d0d3ef4c6f2b);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sf882661b8ff6255d588a7d509bdc62ee);
                }
            }
        }

        [Export("useConnectionManagerAdministratorKit")]
        public bool UseConnectionManagerAdministratorKit
        {
            get
            {
                // The flag is read straight from the wrapped object, and false is used as the
                // fallback when none is attached.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(bool);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.UseConnectionManagerAdministratorKit;
            }
            set
            {
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.UseConnectionManagerAdministratorKit != value)
                {
                    // Observers registered for this key see the will-change notice while the old
                    // flag is still stored.
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S4ffca87c0a6472c0929fadfda13e7fc9);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.UseConnectionManagerAdministratorKit = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S4ffca87c0a6472c0929fadfda13e7fc9);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sa22fb2c9fd6a09277e54ea34845fcbee);
                }
            }
        }

        [Export("useDynamicPort")]
        public bool UseDynamicPort
        {
            get
            {
                // The getter falls back to false when no object is attached. Nothing here ties
                // this flag to any port value.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(bool);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.UseDynamicPort;
            }
            set
            {
                // The write is skipped entirely when the flag already matches, so no notification
                // fires for a no-op toggle.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.UseDynamicPort != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S865274d9959bf7d3066c46e8a2df43c6);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.UseDynamicPort = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S865274d9959bf7d3066c46e8a2df43c6);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S35e8c2957213d609af386515d15c9ace);
                }
            }
        }

        [Export("useOverSecureGateway")]
        public bool UseOverSecureGateway
        {
            get
            {
                // This follows the same boolean pattern: false when no object is attached, and
                // otherwise the stored flag.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(bool);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.UseOverSecureGateway;
            }
            set
            {
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.UseOverSecureGateway != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S46602172887eabe6062d49a37b6a82bd);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.UseOverSecureGateway = value;
                    // DidChangeValue follows the assignment so observers reading the property in
                    // response get the new flag.
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S46602172887eabe6062d49a37b6a82bd);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sc274b36b40a4cc1e1599c048e7c477a6);
                }
            }
        }

        [Export("usePrivateLinkedSession")]
        public bool UsePrivateLinkedSession
        {
            get
            {
                // The getter returns false when no object is attached.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(bool);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.UsePrivateLinkedSession;
            }
            set
            {
                // The flag is compared and written on the shared wrapped object, so other models
                // holding the same object see the change without being notified by this class.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.UsePrivateLinkedSession != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S17ddc244e09529e5d5bfdd7d02c54825);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.UsePrivateLinkedSession = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S17ddc244e09529e5d5bfdd7d02c54825);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sc1fb714c0cfcfbaf882a3591f1270170);
                }
            }
        }

        [Export("userName")]
        public string UserName
        {
            get
            {
                // This getter returns null when no object is attached and "" for a stored null,
                // like the other string settings.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.UserName == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.UserName;
            }
            set
            {
                // Assigning null when "" is stored counts as a change, because "" != null. It
                // stores null, which the getter then reports as "" again.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.UserName != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S04e42cb04988ab4674761c81f51a99ad);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.UserName = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S04e42cb04988ab4674761c81f51a99ad);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S72ddd43ec2527292be4415bca8f0dcab);
                }
            }
        }

        [Export("useTaskkillToClose")]
        public bool UseTaskkillToClose
        {
            get
            {
                // The getter falls back to false when no object is attached.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(bool);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.UseTaskkillToClose;
            }
            set
            {
                // The write and its notifications happen only when the flag really changes.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.UseTaskkillToClose != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sec16dc0938928712261b422595d86160);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.UseTaskkillToClose = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sec16dc0938928712261b422595d86160);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S37cd50f965212a3c752346e9002c6b49);
                }
            }
        }

        [Export("useUnifiedVPN")]
        public bool UseUnifiedVPN
        {
            get
            {
                // The getter falls back to false when no object is attached, the same as a stored
                // false.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(bool);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.UseUnifiedVPN;
            }
            set
            {
                // Toggling this flag does not update any of the other flags. Each setter touches
                // only its own member of the wrapped object.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.UseUnifiedVPN != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sf4cea6c8673318a72951b6dd2f1baf21);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.UseUnifiedVPN = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sf4cea6c8673318a72951b6dd2f1baf21);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sa718dc17bac48e6b8ecc7d705441f85c);
                }
            }
        }

        [Export("vPNCredentialConnectionID")]
        public string VPNCredentialConnectionID
        {
            get
            {
                // An identifier string is returned as stored, with null mapped to "" only when the
                // object is attached.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNCredentialConnectionID == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNCredentialConnectionID;
            }
            set
            {
                // The identifier is written verbatim. No format or existence check is made before
                // storing it.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNCredentialConnectionID != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S488e264f7a641af68f4fd5753c8ce797);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNCredentialConnectionID = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S488e264f7a641af68f4fd5753c8ce797);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S70e1ff1c9ff6d80e2b47decb9c74ba65);
                }
            }
        }

        [Export("vPNGroupName")]
        public string VPNGroupName
        {
            get
            {
                // The group name reads as null with no object attached and as "" when the object
                // holds null.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNGroupName == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNGroupName;
            }
            set
            {
                // The write is skipped when the text is identical, and otherwise the full
                // notification sequence runs.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNGroupName != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sbe0c1daeed5f99916e8ef764f2e0298a);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNGroupName = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Sbe0c1daeed5f99916e8ef764f2e0298a);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S679f28643ba91d5c7f72f675d7484afc);
                }
            }
        }

        [Export("vPNLinkMacID")]
        public string VPNLinkMacID
        {
            get
            {
                // This reads like the other identifiers: null when no object is attached, "" for a
                // stored null, and otherwise the stored value.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNLinkMacID == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNLinkMacID;
            }
            set
            {
                // This setter and the Windows one below are independent, so changing one leaves
                // the other untouched.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNLinkMacID != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S7a44b7b4f000ee083c52ae8bea092d63);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNLinkMacID = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S7a44b7b4f000ee083c52ae8bea092d63);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S46fd7415916d2b702353d8ce90c0d471);
                }
            }
        }

        [Export("vPNLinkWindowsID")]
        public string VPNLinkWindowsID
        {
            get
            {
                // Same null handling as VPNLinkMacID, read from its own member of the wrapped
                // object.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNLinkWindowsID == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNLinkWindowsID;
            }
            set
            {
                // The comparison and write use only the Windows identifier member.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNLinkWindowsID != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S50447973fd72d363a6a9a3c8150e65cd);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNLinkWindowsID = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S50447973fd72d363a6a9a3c8150e65cd);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S033fa036ff82ab0c10e9dda8e3b4a0ab);
                }
            }
        }

        /// <summary>
        /// This property is read-only: it has no setter, so this class never raises a change
        /// notification for this key. Any change to the underlying name has to be announced
        /// elsewhere for bound views to refresh.
        /// </summary>
        [Export("vPNName")]
        public string VPNName
        {
            get
            {
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNName == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNName;
            }
        }

        [Export("vPNSafePassphrase")]
        public string VPNSafePassphrase
        {
            get
            {
                // The passphrase is returned exactly as stored. Nothing here masks, trims or
                // transforms it, and null is mapped to "" only when an object is attached.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNSafePassphrase == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNSafePassphrase;
            }
            set
            {
                // The new passphrase is stored as given once it differs from the current one, and
                // observers of both keys are told.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNSafePassphrase != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Saf2ae35fca607c597bc1aa488d34c80c);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNSafePassphrase = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Saf2ae35fca607c597bc1aa488d34c80c);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S69606ffe1409ad9b7b6f20b6ce5de9a4);
                }
            }
        }

        [Export("vPNSafePassword")]
        public string VPNSafePassword
        {
            get
            {
                // The password follows the passphrase rules: it is returned as stored, with null
                // mapped to "" for an attached object.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNSafePassword == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNSafePassword;
            }
            set
            {
                // Setting the same password again fires no notification. Any different string,
                // including "", replaces it.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNSafePassword != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S846a2f951021f4bc46f8a28ccc270f18);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.VPNSafePassword = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S846a2f951021f4bc46f8a28ccc270f18);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S6fa1ef6f432a471e22aea931b9ca203a);
                }
            }
        }

        [Export("waitInterval")]
        public int WaitInterval
        {
            get
            {
                // This returns 0 when no object is attached, indistinguishable from a stored
                // interval of 0.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return default(int);
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.WaitInterval;
            }
            set
            {
                // The integer is stored without bounds checking, and only a differing value
                // triggers the notifications.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.WaitInterval != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S237814a1b09a521a49cd04360f6536f7);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.WaitInterval = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S237814a1b09a521a49cd04360f6536f7);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S6fa1017ba1fa07a17de64be9dff0e27a);
                }
            }
        }

        [Export("waitVPNCustomMessage")]
        public string WaitVPNCustomMessage
        {
            get
            {
                // The custom message reads as "" when unset on an attached object, so a bound text
                // field shows blank rather than nil.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.WaitVPNCustomMessage == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.WaitVPNCustomMessage;
            }
            set
            {
                // An unchanged message is ignored, and any edit runs the full notification
                // sequence.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.WaitVPNCustomMessage != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Se5d54de5nfa9225ce42aee45f8b0f8728);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.WaitVPNCustomMessage = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Se5d54de5nfa9225ce42aee45f8b0f8728);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S3e7b721ae22d2c5e7ff6bcb68cde8034);
                }
            }
        }

        [Export("waykBastionID")]
        public string WaykBastionID
        {
            get
            {
                // The identifier reads as null with no object attached, "" for a stored null, and
                // otherwise the stored string.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e == null)
                    return null;
                if(c99c100e8a4fcd7ab1ac51bd97262fb0e.WaykBastionID == null)
                    return string.Empty;
                return c99c100e8a4fcd7ab1ac51bd97262fb0e.WaykBastionID;
            }
            set
            {
                // As in every setter here, the wrapped object must be attached first, and the
                // three notifications fire in this order only when the value differs.
                if (c99c100e8a4fcd7ab1ac51bd97262fb0e.WaykBastionID != value)
                {
                    WillChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Se693f1cd9e691937708befc31e33b0f4);
                    c99c100e8a4fcd7ab1ac51bd97262fb0e.WaykBastionID = value;
                    DidChangeValue(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.Se693f1cd9e691937708befc31e33b0f4);
                    this.OnPropertyChanged(A.SOref66ae8b3d2f68b8299ddb60b966e05f7.S368655068ea7f73a36d65e69911fe884);
                }
            }
        }
    }
}
