/*
 * Exposes option settings to Cocoa key-value coding, with each property forwarding reads and
 * writes to the shared backing object held in _option. Getters fall back when _option is null:
 * false for flags, 0 for integers and null for strings. When _option is set but holds a null
 * string, the getter returns string.Empty instead. Setters read _option directly, so _option must
 * be assigned before any write. A write that changes the value is stored between WillChangeValue
 * and DidChangeValue for the exported key, and is then followed by OnPropertyChanged with the C#
 * property name.
 */
namespace Client.Scaffolds {
    using AppKit;
    using CoreGraphics;
    using Foundation;

    public partial class OptionModel : NSObject {

        /// <summary>
        /// The string in Export is the key that Cocoa bindings observe, and the same literal is
        /// passed to WillChangeValue and DidChangeValue below. If only one of them is renamed,
        /// observers bound to the exported key stop hearing about changes.
        /// </summary>
        [Export("terminalPasteOnRightClick")]
        public bool TerminalPasteOnRightClick {
            // Returning false when _option is null lets a bound checkbox read a defined state
            // before any options object has been attached.
            get { return this._option == null ? false : this._option.TerminalPasteOnRightClick; }
            set {
                // Assigning the value already stored does nothing: setting true over true skips
                // the store and raises no notifications. Only real changes reach observers.
                if (this._option.TerminalPasteOnRightClick != value) {
                    // WillChangeValue has to come before the store and DidChangeValue after it.
                    // That bracket is how key-value observers get both the old and the new value
                    // for the key.
                    this.WillChangeValue("terminalPasteOnRightClick");
                    this._option.TerminalPasteOnRightClick = value;
                    this.DidChangeValue("terminalPasteOnRightClick");
                    // Raised only after DidChangeValue, so the KVO side has finished before
                    // OnPropertyChanged runs. It receives the Pascal-case C# name, not the
                    // camel-case exported key.
                    this.OnPropertyChanged("TerminalPasteOnRightClick");
                }
            }
        }

        [Export("terminalPreserveFormatingOnCopy")]
        public bool TerminalPreserveFormatingOnCopy {
            // Follows the same null fallback as the other flags. A missing options object reads as
            // false, which observers cannot tell apart from a stored false.
            get { return this._option == null ? false : this._option.TerminalPreserveFormatingOnCopy; }
            set {
                // The bool comparison means repeated writes of the same state, such as a checkbox
                // rebound to an unchanged value, produce no change notifications.
                if (this._option.TerminalPreserveFormatingOnCopy != value) {
                    this.WillChangeValue("terminalPreserveFormatingOnCopy");
                    this._option.TerminalPreserveFormatingOnCopy = value;
                    this.DidChangeValue("terminalPreserveFormatingOnCopy");
                    this.OnPropertyChanged("TerminalPreserveFormatingOnCopy");
                }
            }
        }

        /// <summary>
        /// Shows the string form of the pattern. Its getter tells a missing options object apart
        /// from a missing stored value, while its setter writes through unchanged.
        /// </summary>
        [Export("tightVNCInstallationPath")]
        public string TightVNCInstallationPath {
            // Two different nulls are handled here. With no _option the result is null, but with
            // an _option whose path is null the result is "". A text field bound to this key
            // therefore shows an empty string once options exist.
            get { return this._option == null ? null : (this._option.TightVNCInstallationPath == null ? string.Empty : this._option.TightVNCInstallationPath); }
            set {
                // String != compares contents, and null differs from "". If the stored path is
                // null and the UI writes "", the values count as different. "" is then stored and
                // notifications fire, even though the getter was already returning "".
                if (this._option.TightVNCInstallationPath != value) {
                    this.WillChangeValue("tightVNCInstallationPath");
                    this._option.TightVNCInstallationPath = value;
                    this.DidChangeValue("tightVNCInstallationPath");
                    this.OnPropertyChanged("TightVNCInstallationPath");
                }
            }
        }

        [Export("todoGlobalAutoRefreshChecked")]
        public bool TodoGlobalAutoRefreshChecked {
            // Falls back to false when _option is null, like every flag in this class.
            get { return this._option == null ? false : this._option.TodoGlobalAutoRefreshChecked; }
            set {
                if (this._option.TodoGlobalAutoRefreshChecked != value) {
                    this.WillChangeValue("todoGlobalAutoRefreshChecked");
                    this._option.TodoGlobalAutoRefreshChecked = value;
                    this.DidChangeValue("todoGlobalAutoRefreshChecked");
                    this.OnPropertyChanged("TodoGlobalAutoRefreshChecked");
                }
            }
        }

        /// <summary>
        /// Integer form of the pattern. The getter yields 0 without an options object, so 0 cannot
        /// be told apart from a stored delay of zero.
        /// </summary>
        [Export("todoRefreshDelay")]
        public int TodoRefreshDelay {
            get { return this._option == null ? 0 : this._option.TodoRefreshDelay; }
            set {
                // The value is stored as given, including zero or negative numbers. Writing 30
                // over 30 raises nothing, while writing 31 over 30 runs the full notification
                // sequence.
                if (this._option.TodoRefreshDelay != value) {
                    this.WillChangeValue("todoRefreshDelay");
                    this._option.TodoRefreshDelay = value;
                    this.DidChangeValue("todoRefreshDelay");
                    this.OnPropertyChanged("TodoRefreshDelay");
                }
            }
        }

        /// <summary>
        /// Follows the string pattern. The value is stored verbatim in _option, and the exported
        /// key is the lowercase "token".
        /// </summary>
        [Export("token")]
        public string Token {
            // A stored null comes back as "", so bindings never receive null here while _option is
            // set.
            get { return this._option == null ? null : (this._option.Token == null ? string.Empty : this._option.Token); }
            set {
                // Replacing a null token with "" counts as a change and fires both notification
                // paths, as with the other string properties.
                if (this._option.Token != value) {
                    this.WillChangeValue("token");
                    this._option.Token = value;
                    this.DidChangeValue("token");
                    this.OnPropertyChanged("Token");
                }
            }
        }

        /// <summary>
        /// Each TrayiconInclude flag is a separate bool on _option. No setter here touches another
        /// flag, so toggling one notifies only its own key.
        /// </summary>
        [Export("trayiconIncludeAdhocRDP")]
        public bool TrayiconIncludeAdhocRDP {
            // Reads false when _option is null, so all tray flags appear off until an options
            // object is attached.
            get { return this._option == null ? false : this._option.TrayiconIncludeAdhocRDP; }
            set {
                if (this._option.TrayiconIncludeAdhocRDP != value) {
                    this.WillChangeValue("trayiconIncludeAdhocRDP");
                    this._option.TrayiconIncludeAdhocRDP = value;
                    this.DidChangeValue("trayiconIncludeAdhocRDP");
                    this.OnPropertyChanged("TrayiconIncludeAdhocRDP");
                }
            }
        }

        /// <summary>
        /// Independent of the other tray flags. Its exported key differs from the C# name only in
        /// the case of the first letter.
        /// </summary>
        [Export("trayiconIncludeDataSources")]
        public bool TrayiconIncludeDataSources {
            get { return this._option == null ? false : this._option.TrayiconIncludeDataSources; }
            set {
                if (this._option.TrayiconIncludeDataSources != value) {
                    this.WillChangeValue("trayiconIncludeDataSources");
                    this._option.TrayiconIncludeDataSources = value;
                    this.DidChangeValue("trayiconIncludeDataSources");
                    this.OnPropertyChanged("TrayiconIncludeDataSources");
                }
            }
        }

        /// <summary>
        /// Follows the same pattern as the other tray flags. Only the key
        /// "trayiconIncludeExternalTools" is announced when it changes.
        /// </summary>
        [Export("trayiconIncludeExternalTools")]
        public bool TrayiconIncludeExternalTools {
            get { return this._option == null ? false : this._option.TrayiconIncludeExternalTools; }
            set {
                if (this._option.TrayiconIncludeExternalTools != value) {
                    this.WillChangeValue("trayiconIncludeExternalTools");
                    this._option.TrayiconIncludeExternalTools = value;
                    this.DidChangeValue("trayiconIncludeExternalTools");
                    this.OnPropertyChanged("TrayiconIncludeExternalTools");
                }
            }
        }

        /// <summary>
        /// Independent flag. Writing the current value is ignored by the equality guard.
        /// </summary>
        [Export("trayiconIncludeFilter")]
        public bool TrayiconIncludeFilter {
            get { return this._option == null ? false : this._option.TrayiconIncludeFilter; }
            set {
                if (this._option.TrayiconIncludeFilter != value) {
                    this.WillChangeValue("trayiconIncludeFilter");
                    this._option.TrayiconIncludeFilter = value;
                    this.DidChangeValue("trayiconIncludeFilter");
                    this.OnPropertyChanged("TrayiconIncludeFilter");
                }
            }
        }

        /// <summary>
        /// Same flag pattern. Its notifications name only its own key.
        /// </summary>
        [Export("trayiconIncludeMaximize")]
        public bool TrayiconIncludeMaximize {
            get { return this._option == null ? false : this._option.TrayiconIncludeMaximize; }
            set {
                if (this._option.TrayiconIncludeMaximize != value) {
                    this.WillChangeValue("trayiconIncludeMaximize");
                    this._option.TrayiconIncludeMaximize = value;
                    this.DidChangeValue("trayiconIncludeMaximize");
                    this.OnPropertyChanged("TrayiconIncludeMaximize");
                }
            }
        }

        /// <summary>
        /// The exported key keeps the uppercase suffix of the property name exactly. Observers must
        /// use that same casing, because key-value keys are matched case-sensitively.
        /// </summary>
        [Export("trayiconIncludeSELROVIA")]
        public bool TrayiconIncludeSELROVIA {
            get { return this._option == null ? false : this._option.TrayiconIncludeSELROVIA; }
            set {
                if (this._option.TrayiconIncludeSELROVIA != value) {
                    this.WillChangeValue("trayiconIncludeSELROVIA");
                    this._option.TrayiconIncludeSELROVIA = value;
                    this.DidChangeValue("trayiconIncludeSELROVIA");
                    this.OnPropertyChanged("TrayiconIncludeSELROVIA");
                }
            }
        }

        /// <summary>
        /// Same flag pattern with its own exported key.
        /// </summary>
        [Export("trayiconIncludeOpenedSessions")]
        public bool TrayiconIncludeOpenedSessions {
            get { return this._option == null ? false : this._option.TrayiconIncludeOpenedSessions; }
            set {
                if (this._option.TrayiconIncludeOpenedSessions != value) {
                    this.WillChangeValue("trayiconIncludeOpenedSessions");
                    this._option.TrayiconIncludeOpenedSessions = value;
                    this.DidChangeValue("trayiconIncludeOpenedSessions");
                    this.OnPropertyChanged("TrayiconIncludeOpenedSessions");
                }
            }
        }

        /// <summary>
        /// Same flag pattern. A real change produces one KVO will/did pair and one
        /// OnPropertyChanged call.
        /// </summary>
        [Export("trayiconIncludePlayList")]
        public bool TrayiconIncludePlayList {
            get { return this._option == null ? false : this._option.TrayiconIncludePlayList; }
            set {
                if (this._option.TrayiconIncludePlayList != value) {
                    this.WillChangeValue("trayiconIncludePlayList");
                    this._option.TrayiconIncludePlayList = value;
                    this.DidChangeValue("trayiconIncludePlayList");
                    this.OnPropertyChanged("TrayiconIncludePlayList");
                }
            }
        }

        /// <summary>
        /// Same flag pattern with its own exported key.
        /// </summary>
        [Export("trayiconIncludeQuickConnect")]
        public bool TrayiconIncludeQuickConnect {
            get { return this._option == null ? false : this._option.TrayiconIncludeQuickConnect; }
            set {
                if (this._option.TrayiconIncludeQuickConnect != value) {
                    this.WillChangeValue("trayiconIncludeQuickConnect");
                    this._option.TrayiconIncludeQuickConnect = value;
                    this.DidChangeValue("trayiconIncludeQuickConnect");
                    this.OnPropertyChanged("TrayiconIncludeQuickConnect");
                }
            }
        }

        /// <summary>
        /// Same flag pattern with its own exported key.
        /// </summary>
        [Export("trayiconIncludeRestore")]
        public bool TrayiconIncludeRestore {
            get { return this._option == null ? false : this._option.TrayiconIncludeRestore; }
            set {
                if (this._option.TrayiconIncludeRestore != value) {
                    this.WillChangeValue("trayiconIncludeRestore");
                    this._option.TrayiconIncludeRestore = value;
                    this.DidChangeValue("trayiconIncludeRestore");
                    this.OnPropertyChanged("TrayiconIncludeRestore");
                }
            }
        }

        /// <summary>
        /// Same flag pattern with its own exported key.
        /// </summary>
        [Export("trayiconIncludeSessions")]
        public bool TrayiconIncludeSessions {
            get { return this._option == null ? false : this._option.TrayiconIncludeSessions; }
            set {
                if (this._option.TrayiconIncludeSessions != value) {
                    this.WillChangeValue("trayiconIncludeSessions");
                    this._option.TrayiconIncludeSessions = value;
                    this.DidChangeValue("trayiconIncludeSessions");
                    this.OnPropertyChanged("TrayiconIncludeSessions");
                }
            }
        }

        /// <summary>
        /// Same flag pattern. This is the last of the tray flags in this part of the class.
        /// </summary>
        [Export("trayiconIncludeVaults")]
        public bool TrayiconIncludeVaults {
            get { return this._option == null ? false : this._option.TrayiconIncludeVaults; }
            set {
                if (this._option.TrayiconIncludeVaults != value) {
                    this.WillChangeValue("trayiconIncludeVaults");
                    this._option.TrayiconIncludeVaults = value;
                    this.DidChangeValue("trayiconIncludeVaults");
                    this.OnPropertyChanged("TrayiconIncludeVaults");
                }
            }
        }

        /// <summary>
        /// Flag for the tree view with the usual false fallback.
        /// </summary>
        [Export("treeViewFullRowSelect")]
        public bool TreeViewFullRowSelect {
            get { return this._option == null ? false : this._option.TreeViewFullRowSelect; }
            set {
                if (this._option.TreeViewFullRowSelect != value) {
                    this.WillChangeValue("treeViewFullRowSelect");
                    this._option.TreeViewFullRowSelect = value;
                    this.DidChangeValue("treeViewFullRowSelect");
                    this.OnPropertyChanged("TreeViewFullRowSelect");
                }
            }
        }

        /// <summary>
        /// Flag for the tree view. The getter returns false when _option is null.
        /// </summary>
        [Export("treeViewHideExpiredEntries")]
        public bool TreeViewHideExpiredEntries {
            get { return this._option == null ? false : this._option.TreeViewHideExpiredEntries; }
            set {
                if (this._option.TreeViewHideExpiredEntries != value) {
                    this.WillChangeValue("treeViewHideExpiredEntries");
                    this._option.TreeViewHideExpiredEntries = value;
                    this.DidChangeValue("treeViewHideExpiredEntries");
                    this.OnPropertyChanged("TreeViewHideExpiredEntries");
                }
            }
        }

        /// <summary>
        /// Integer stored unchanged on _option. Without an options object the getter reports 0.
        /// </summary>
        [Export("treeViewItemHeight")]
        public int TreeViewItemHeight {
            get { return this._option == null ? 0 : this._option.TreeViewItemHeight; }
            set {
                // No clamping is applied. Any int, including 0 or a negative value, is stored and
                // announced if it differs from the current one.
                if (this._option.TreeViewItemHeight != value) {
                    this.WillChangeValue("treeViewItemHeight");
                    this._option.TreeViewItemHeight = value;
                    this.DidChangeValue("treeViewItemHeight");
                    this.OnPropertyChanged("TreeViewItemHeight");
                }
            }
        }

        /// <summary>
        /// Same integer pattern as TreeViewItemHeight, with the same 0 fallback and no range
        /// handling.
        /// </summary>
        [Export("treeViewItemIndent")]
        public int TreeViewItemIndent {
            get { return this._option == null ? 0 : this._option.TreeViewItemIndent; }
            set {
                if (this._option.TreeViewItemIndent != value) {
                    this.WillChangeValue("treeViewItemIndent");
                    this._option.TreeViewItemIndent = value;
                    this.DidChangeValue("treeViewItemIndent");
                    this.OnPropertyChanged("TreeViewItemIndent");
                }
            }
        }

        /// <summary>
        /// String property using the two-level fallback: null without _option, "" for a stored
        /// null.
        /// </summary>
        [Export("trueKeyDeviceID")]
        public string TrueKeyDeviceID {
            get { return this._option == null ? null : (this._option.TrueKeyDeviceID == null ? string.Empty : this._option.TrueKeyDeviceID); }
            set {
                // Comparison is by string content, so writing an equal string raises no
                // notifications.
                if (this._option.TrueKeyDeviceID != value) {
                    this.WillChangeValue("trueKeyDeviceID");
                    this._option.TrueKeyDeviceID = value;
                    this.DidChangeValue("trueKeyDeviceID");
                    this.OnPropertyChanged("TrueKeyDeviceID");
                }
            }
        }

        /// <summary>
        /// Same string pattern. A stored null reads as "", but writing "" still replaces the null
        /// and notifies.
        /// </summary>
        [Export("trueKeyDeviceToken")]
        public string TrueKeyDeviceToken {
            get { return this._option == null ? null : (this._option.TrueKeyDeviceToken == null ? string.Empty : this._option.TrueKeyDeviceToken); }
            set {
                if (this._option.TrueKeyDeviceToken != value) {
                    this.WillChangeValue("trueKeyDeviceToken");
                    this._option.TrueKeyDeviceToken = value;
                    this.DidChangeValue("trueKeyDeviceToken");
                    this.OnPropertyChanged("TrueKeyDeviceToken");
                }
            }
        }

        /// <summary>
        /// The exported key lowercases only the first letter of the property name, giving
        /// "tSXClientInstallationPath". Bindings and the will/did calls must use that exact
        /// spelling.
        /// </summary>
        [Export("tSXClientInstallationPath")]
        public string TSXClientInstallationPath {
            get { return this._option == null ? null : (this._option.TSXClientInstallationPath == null ? string.Empty : this._option.TSXClientInstallationPath); }
            set {
                if (this._option.TSXClientInstallationPath != value) {
                    this.WillChangeValue("tSXClientInstallationPath");
                    this._option.TSXClientInstallationPath = value;
                    this.DidChangeValue("tSXClientInstallationPath");
                    this.OnPropertyChanged("TSXClientInstallationPath");
                }
            }
        }

        /// <summary>
        /// First of three string properties that share the null and "" handling of the other string
        /// keys.
        /// </summary>
        [Export("twoFactorDuo")]
        public string TwoFactorDuo {
            get { return this._option == null ? null : (this._option.TwoFactorDuo == null ? string.Empty : this._option.TwoFactorDuo); }
            set {
                if (this._option.TwoFactorDuo != value) {
                    this.WillChangeValue("twoFactorDuo");
                    this._option.TwoFactorDuo = value;
                    this.DidChangeValue("twoFactorDuo");
                    this.OnPropertyChanged("TwoFactorDuo");
                }
            }
        }

        /// <summary>
        /// Same string pattern as the neighbouring properties. Its key is announced before and
        /// after each real change.
        /// </summary>
        [Export("twoFactorGoogleAuthenticator")]
        public string TwoFactorGoogleAuthenticator {
            get { return this._option == null ? null : (this._option.TwoFactorGoogleAuthenticator == null ? string.Empty : this._option.TwoFactorGoogleAuthenticator); }
            set {
                if (this._option.TwoFactorGoogleAuthenticator != value) {
                    this.WillChangeValue("twoFactorGoogleAuthenticator");
                    this._option.TwoFactorGoogleAuthenticator = value;
                    this.DidChangeValue("twoFactorGoogleAuthenticator");
                    this.OnPropertyChanged("TwoFactorGoogleAuthenticator");
                }
            }
        }

        /// <summary>
        /// Same string pattern. When _option is set, the getter never returns null.
        /// </summary>
        [Export("twoFactorYubiKey")]
        public string TwoFactorYubiKey {
            get { return this._option == null ? null : (this._option.TwoFactorYubiKey == null ? string.Empty : this._option.TwoFactorYubiKey); }
            set {
                if (this._option.TwoFactorYubiKey != value) {
                    this.WillChangeValue("twoFactorYubiKey");
                    this._option.TwoFactorYubiKey = value;
                    this.DidChangeValue("twoFactorYubiKey");
                    this.OnPropertyChanged("TwoFactorYubiKey");
                }
            }
        }

        /// <summary>
        /// Last path property, following the same pattern as TightVNCInstallationPath.
        /// </summary>
        [Export("ultraVNCInstallationPath")]
        public string UltraVNCInstallationPath {
            // For example, with _option set and UltraVNCInstallationPath null, a bound text field
            // reads "". With _option null it reads null.
            get { return this._option == null ? null : (this._option.UltraVNCInstallationPath == null ? string.Empty : this._option.UltraVNCInstallationPath); }
            set {
                // Writing null over "" also counts as a change here. The setter stores null, and
                // later reads turn it back into "".
                if (this._option.UltraVNCInstallationPath != value) {
                    this.WillChangeValue("ultraVNCInstallationPath");
                    this._option.UltraVNCInstallationPath = value;
                    this.DidChangeValue("ultraVNCInstallationPath");
                    this.OnPropertyChanged("UltraVNCInstallationPath");
                }
            }
        }
    }
}
