/*
 * Exposes a PowerShell connection's settings to Cocoa key-value coding and binding, and also
 * raises .NET property-changed events. The connection object lives in the base class's
 * baseConnection slot and is read back through a cast. Each exported property getter maps a
 * missing connection to null, false or 0, and maps a null stored string to an empty string. Each
 * setter brackets the write with manual WillChangeValue/DidChangeValue calls and then calls
 * OnPropertyChanged. AutomaticallyNotifiesObserversForKey turns off Cocoa's automatic notification
 * for every exported key, so each real change produces one notification pair instead of two.
 */
using System;
using ObjCRuntime;

namespace Client.Scaffolds
{
    /// <summary>
    /// Holds no settings of its own: every exported property reads and writes through
    /// powerShellConnection. To add a setting, add an exported property that follows the same
    /// pattern and add its key to the switch in AutomaticallyNotifiesObserversForKey.
    /// </summary>
    public class PowerShellConnectionModel : BaseConnectionModel
    {
        /// <summary>
        /// Set only by the constructor that takes an engine. The NativeHandle and parameterless
        /// constructors leave it null, so code added later must not assume it is present.
        /// </summary>
        private readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;
        /// <summary>
        /// Static and readonly, and never assigned here, so AutomaticallyNotifiesObserversForKey
        /// checks it for null before searching it. A key found in it gets automatic notification
        /// turned off, even for keys the switch would allow.
        /// </summary>
        private static readonly string[] KeysIgnoringAutoNotification;

        /// <summary>
        /// Used when the native side creates the managed wrapper. The base is given the handle, and
        /// a fresh, empty PowerShellConnection is created so the setters have an object to write
        /// to.
        /// </summary>
        public PowerShellConnectionModel(NativeHandle handle) : base(handle)
        {
            // Goes through the protected property, so the new object is stored in baseConnection
            // and not in a separate field.
            powerShellConnection = new Daldevel.RemoteDesktopManager.Business.PowerShellConnection();
        }

        /// <summary>
        /// Typed view over the base class's baseConnection. Reading and writing it is the same as
        /// reading and writing baseConnection, so the base class and this class always share one
        /// connection object.
        /// </summary>
        protected Daldevel.RemoteDesktopManager.Business.PowerShellConnection powerShellConnection
        {
            get
            {
                // An explicit cast: it gives null when baseConnection is null, and throws
                // InvalidCastException if baseConnection holds a connection of a different type.
                return (Daldevel.RemoteDesktopManager.Business.PowerShellConnection)baseConnection;
            }
            set
            {
                // Stores the value with no type check. A PowerShellConnection is guaranteed only
                // because the setter's parameter has that type.
                baseConnection = value;
            }
        }

        /// <summary>
        /// Wraps an existing connection. The caller's object is stored itself, not copied, so edits
        /// made through this model change that instance directly.
        /// </summary>
        public PowerShellConnectionModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, Daldevel.RemoteDesktopManager.Business.PowerShellConnection powerShellConnection)
        {
            // The connection is assigned before the engine. Neither assignment depends on the
            // other, and neither one raises a change notification.
            this.powerShellConnection = powerShellConnection;
            this.engine = engine;
        }

        /// <summary>
        /// Assigns no connection itself. If baseConnection is still null, every getter returns its
        /// fallback value (null, false or 0) and every setter throws NullReferenceException.
        /// </summary>
        protected PowerShellConnectionModel() {}
        
        /// <summary>
        /// The string in Export is the key-value coding key that bindings and observers use. It
        /// must match, character for character, the string passed to WillChangeValue/DidChangeValue
        /// and the case label in AutomaticallyNotifiesObserversForKey.
        /// </summary>
        [Foundation.Export("arguments")]
        public string Arguments
        {
            get
            {
                // Three outcomes: with no connection the result is null; with a connection whose
                // Arguments is null the result is an empty string; otherwise the stored text is
                // returned. So a bound text field shows an empty field instead of a nil value
                // whenever a connection exists.
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.Arguments == null)
                    return string.Empty;
                else
                    return powerShellConnection.Arguments;
            }
            // Unlike the getter, the setter does not check powerShellConnection for null. It
            // requires a connection and throws NullReferenceException without one.
            set
            {
                // Compares the new value with the raw stored value, not with the getter's
                // normalized value. For example, if Arguments is stored as null and the UI writes
                // "", the getter already showed "" but "" != null is true. So notifications fire
                // and the stored value becomes "". Writing the same string again does nothing.
                if (powerShellConnection.Arguments != value)
                {
                    // Must come before the assignment so KVO observers that ask for the old value
                    // still see it. Calling DidChangeValue without a matching earlier
                    // WillChangeValue breaks the KVO bracketing.
                    WillChangeValue("arguments");
                    powerShellConnection.Arguments = value;
                    // Closes the bracket after the new value is stored, so observers that read the
                    // property now get the updated text.
                    DidChangeValue("arguments");
                    // The .NET-side notification uses the C# property name, for example
                    // "Arguments", while the KVO calls above use the exported key "arguments". The
                    // two naming schemes must not be mixed.
                    OnPropertyChanged(nameof(Arguments));
                }
            }
        }

        /// <summary>
        /// Same getter and setter pattern as Arguments: null with no connection, empty string for a
        /// null stored value, and a setter that notifies only when the raw value differs.
        /// </summary>
        [Foundation.Export("command")]
        public string Command
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.Command == null)
                    return string.Empty;
                else
                    return powerShellConnection.Command;
            }
            set
            {
                if (powerShellConnection.Command != value)
                {
                    WillChangeValue("command");
                    powerShellConnection.Command = value;
                    DidChangeValue("command");
                    OnPropertyChanged(nameof(Command));
                }
            }
        }

        /// <summary>
        /// Follows the string pattern. The exported key starts with a lowercase letter while the C#
        /// name starts with an uppercase one, as with every property in this class.
        /// </summary>
        [Foundation.Export("configurationName")]
        public string ConfigurationName
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.ConfigurationName == null)
                    return string.Empty;
                else
                    return powerShellConnection.ConfigurationName;
            }
            set
            {
                if (powerShellConnection.ConfigurationName != value)
                {
                    WillChangeValue("configurationName");
                    powerShellConnection.ConfigurationName = value;
                    DidChangeValue("configurationName");
                    OnPropertyChanged(nameof(ConfigurationName));
                }
            }
        }

        /// <summary>
        /// Boolean version of the pattern: with no connection the getter returns false, which
        /// cannot be told apart from a stored false. Setting the same value again raises no
        /// notifications.
        /// </summary>
        [Foundation.Export("debug")]
        public bool Debug
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.Debug;
            }
            set
            {
                if (powerShellConnection.Debug != value)
                {
                    WillChangeValue("debug");
                    powerShellConnection.Debug = value;
                    DidChangeValue("debug");
                    OnPropertyChanged(nameof(Debug));
                }
            }
        }

        /// <summary>
        /// String property using the same null and empty-string mapping. This Domain is stored
        /// separately from RunAsDomain further down, and this class never copies one into the
        /// other.
        /// </summary>
        [Foundation.Export("domain")]
        public string Domain
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.Domain == null)
                    return string.Empty;
                else
                    return powerShellConnection.Domain;
            }
            set
            {
                if (powerShellConnection.Domain != value)
                {
                    WillChangeValue("domain");
                    powerShellConnection.Domain = value;
                    DidChangeValue("domain");
                    OnPropertyChanged(nameof(Domain));
                }
            }
        }

        /// <summary>
        /// The script text is stored separately from the IsEmbeddedScript flag and from FileName.
        /// Setting any one of them leaves the others unchanged in this model.
        /// </summary>
        [Foundation.Export("embeddedScript")]
        public string EmbeddedScript
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.EmbeddedScript == null)
                    return string.Empty;
                else
                    return powerShellConnection.EmbeddedScript;
            }
            set
            {
                if (powerShellConnection.EmbeddedScript != value)
                {
                    WillChangeValue("embeddedScript");
                    powerShellConnection.EmbeddedScript = value;
                    DidChangeValue("embeddedScript");
                    OnPropertyChanged(nameof(EmbeddedScript));
                }
            }
        }

        /// <summary>
        /// Same string pattern. Whatever text is set is stored unchanged; this class does no
        /// parsing or validation of it.
        /// </summary>
        [Foundation.Export("executionArguments")]
        public string ExecutionArguments
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.ExecutionArguments == null)
                    return string.Empty;
                else
                    return powerShellConnection.ExecutionArguments;
            }
            set
            {
                if (powerShellConnection.ExecutionArguments != value)
                {
                    WillChangeValue("executionArguments");
                    powerShellConnection.ExecutionArguments = value;
                    DidChangeValue("executionArguments");
                    OnPropertyChanged(nameof(ExecutionArguments));
                }
            }
        }

        /// <summary>
        /// Stored as free text and not as an enumeration, so any string, including an empty one, is
        /// accepted and passed through.
        /// </summary>
        [Foundation.Export("executionPolicy")]
        public string ExecutionPolicy
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.ExecutionPolicy == null)
                    return string.Empty;
                else
                    return powerShellConnection.ExecutionPolicy;
            }
            set
            {
                if (powerShellConnection.ExecutionPolicy != value)
                {
                    WillChangeValue("executionPolicy");
                    powerShellConnection.ExecutionPolicy = value;
                    DidChangeValue("executionPolicy");
                    OnPropertyChanged(nameof(ExecutionPolicy));
                }
            }
        }

        /// <summary>
        /// The path string is stored as given, with no existence check in this class.
        /// </summary>
        [Foundation.Export("fileName")]
        public string FileName
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.FileName == null)
                    return string.Empty;
                else
                    return powerShellConnection.FileName;
            }
            set
            {
                if (powerShellConnection.FileName != value)
                {
                    WillChangeValue("fileName");
                    powerShellConnection.FileName = value;
                    DidChangeValue("fileName");
                    OnPropertyChanged(nameof(FileName));
                }
            }
        }

        /// <summary>
        /// Boolean pattern: false with no connection, and notifications only when the stored flag
        /// actually flips.
        /// </summary>
        [Foundation.Export("hideWindow")]
        public bool HideWindow
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.HideWindow;
            }
            set
            {
                if (powerShellConnection.HideWindow != value)
                {
                    WillChangeValue("hideWindow");
                    powerShellConnection.HideWindow = value;
                    DidChangeValue("hideWindow");
                    OnPropertyChanged(nameof(HideWindow));
                }
            }
        }

        /// <summary>
        /// Host and RemoteHost further down are two separate stored strings. Each one has its own
        /// key and notifications.
        /// </summary>
        [Foundation.Export("host")]
        public string Host
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.Host == null)
                    return string.Empty;
                else
                    return powerShellConnection.Host;
            }
            set
            {
                if (powerShellConnection.Host != value)
                {
                    WillChangeValue("host");
                    powerShellConnection.Host = value;
                    DidChangeValue("host");
                    OnPropertyChanged(nameof(Host));
                }
            }
        }

        /// <summary>
        /// Interactive and NonInteractive are independent flags here. Setting one does not clear
        /// the other, so both can be true at once as far as this model is concerned.
        /// </summary>
        [Foundation.Export("interactive")]
        public bool Interactive
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.Interactive;
            }
            set
            {
                if (powerShellConnection.Interactive != value)
                {
                    WillChangeValue("interactive");
                    powerShellConnection.Interactive = value;
                    DidChangeValue("interactive");
                    OnPropertyChanged(nameof(Interactive));
                }
            }
        }

        /// <summary>
        /// Only the flag is stored here. EmbeddedScript keeps its text whatever this flag says.
        /// </summary>
        [Foundation.Export("isEmbeddedScript")]
        public bool IsEmbeddedScript
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.IsEmbeddedScript;
            }
            set
            {
                if (powerShellConnection.IsEmbeddedScript != value)
                {
                    WillChangeValue("isEmbeddedScript");
                    powerShellConnection.IsEmbeddedScript = value;
                    DidChangeValue("isEmbeddedScript");
                    OnPropertyChanged(nameof(IsEmbeddedScript));
                }
            }
        }

        /// <summary>
        /// The exported key keeps the same internal capitals as the C# name, "loadRDMCmdLet", and
        /// the switch in AutomaticallyNotifiesObserversForKey spells it the same way.
        /// </summary>
        [Foundation.Export("loadRDMCmdLet")]
        public bool LoadRDMCmdLet
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.LoadRDMCmdLet;
            }
            set
            {
                if (powerShellConnection.LoadRDMCmdLet != value)
                {
                    WillChangeValue("loadRDMCmdLet");
                    powerShellConnection.LoadRDMCmdLet = value;
                    DidChangeValue("loadRDMCmdLet");
                    OnPropertyChanged(nameof(LoadRDMCmdLet));
                }
            }
        }

        /// <summary>
        /// Mta and Sta further down are separate booleans. This model does not make them exclusive,
        /// so each notifies on its own key.
        /// </summary>
        [Foundation.Export("mta")]
        public bool Mta
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.Mta;
            }
            set
            {
                if (powerShellConnection.Mta != value)
                {
                    WillChangeValue("mta");
                    powerShellConnection.Mta = value;
                    DidChangeValue("mta");
                    OnPropertyChanged(nameof(Mta));
                }
            }
        }

        /// <summary>
        /// Boolean pattern: the setter returns early and does nothing when the value is already the
        /// one stored.
        /// </summary>
        [Foundation.Export("noExit")]
        public bool NoExit
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.NoExit;
            }
            set
            {
                if (powerShellConnection.NoExit != value)
                {
                    WillChangeValue("noExit");
                    powerShellConnection.NoExit = value;
                    DidChangeValue("noExit");
                    OnPropertyChanged(nameof(NoExit));
                }
            }
        }

        /// <summary>
        /// Same boolean pattern, notifying under the key "noLogo".
        /// </summary>
        [Foundation.Export("noLogo")]
        public bool NoLogo
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.NoLogo;
            }
            set
            {
                if (powerShellConnection.NoLogo != value)
                {
                    WillChangeValue("noLogo");
                    powerShellConnection.NoLogo = value;
                    DidChangeValue("noLogo");
                    OnPropertyChanged(nameof(NoLogo));
                }
            }
        }

        /// <summary>
        /// Independent of Interactive above: changing this flag sends notifications only for
        /// "nonInteractive".
        /// </summary>
        [Foundation.Export("nonInteractive")]
        public bool NonInteractive
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.NonInteractive;
            }
            set
            {
                if (powerShellConnection.NonInteractive != value)
                {
                    WillChangeValue("nonInteractive");
                    powerShellConnection.NonInteractive = value;
                    DidChangeValue("nonInteractive");
                    OnPropertyChanged(nameof(NonInteractive));
                }
            }
        }

        /// <summary>
        /// Same boolean pattern, notifying under the key "noProfile".
        /// </summary>
        [Foundation.Export("noProfile")]
        public bool NoProfile
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.NoProfile;
            }
            set
            {
                if (powerShellConnection.NoProfile != value)
                {
                    WillChangeValue("noProfile");
                    powerShellConnection.NoProfile = value;
                    DidChangeValue("noProfile");
                    OnPropertyChanged(nameof(NoProfile));
                }
            }
        }

        /// <summary>
        /// String pattern with the key "other". A null stored value is read back as an empty string
        /// while a connection exists.
        /// </summary>
        [Foundation.Export("other")]
        public string Other
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.Other == null)
                    return string.Empty;
                else
                    return powerShellConnection.Other;
            }
            set
            {
                if (powerShellConnection.Other != value)
                {
                    WillChangeValue("other");
                    powerShellConnection.Other = value;
                    DidChangeValue("other");
                    OnPropertyChanged(nameof(Other));
                }
            }
        }

        /// <summary>
        /// Returns the stored string as is, under the same null and empty mapping as the other
        /// strings. It is stored separately from SafePassword, and this class does not keep the two
        /// in step.
        /// </summary>
        [Foundation.Export("password")]
        public string Password
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.Password == null)
                    return string.Empty;
                else
                    return powerShellConnection.Password;
            }
            set
            {
                if (powerShellConnection.Password != value)
                {
                    WillChangeValue("password");
                    powerShellConnection.Password = value;
                    DidChangeValue("password");
                    OnPropertyChanged(nameof(Password));
                }
            }
        }

        /// <summary>
        /// Integer version of the pattern: 0 with no connection. Any int, including negative values
        /// or values above 65535, is stored without a range check here. For example, setting 5986
        /// when 5985 is stored fires notifications, and setting 5986 again fires none.
        /// </summary>
        [Foundation.Export("port")]
        public int Port
        {
            get
            {
                if (powerShellConnection == null)
                    return 0;
                else
                    return powerShellConnection.Port;
            }
            set
            {
                if (powerShellConnection.Port != value)
                {
                    WillChangeValue("port");
                    powerShellConnection.Port = value;
                    DidChangeValue("port");
                    OnPropertyChanged(nameof(Port));
                }
            }
        }

        /// <summary>
        /// String pattern. The value is passed through unchanged and never interpreted in this
        /// class.
        /// </summary>
        [Foundation.Export("preConnectionBlob")]
        public string PreConnectionBlob
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.PreConnectionBlob == null)
                    return string.Empty;
                else
                    return powerShellConnection.PreConnectionBlob;
            }
            set
            {
                if (powerShellConnection.PreConnectionBlob != value)
                {
                    WillChangeValue("preConnectionBlob");
                    powerShellConnection.PreConnectionBlob = value;
                    DidChangeValue("preConnectionBlob");
                    OnPropertyChanged(nameof(PreConnectionBlob));
                }
            }
        }

        /// <summary>
        /// Separate from Host, with its own "remoteHost" key and its own notifications.
        /// </summary>
        [Foundation.Export("remoteHost")]
        public string RemoteHost
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.RemoteHost == null)
                    return string.Empty;
                else
                    return powerShellConnection.RemoteHost;
            }
            set
            {
                if (powerShellConnection.RemoteHost != value)
                {
                    WillChangeValue("remoteHost");
                    powerShellConnection.RemoteHost = value;
                    DidChangeValue("remoteHost");
                    OnPropertyChanged(nameof(RemoteHost));
                }
            }
        }

        /// <summary>
        /// Boolean pattern under the key "resizeWindow".
        /// </summary>
        [Foundation.Export("resizeWindow")]
        public bool ResizeWindow
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.ResizeWindow;
            }
            set
            {
                if (powerShellConnection.ResizeWindow != value)
                {
                    WillChangeValue("resizeWindow");
                    powerShellConnection.ResizeWindow = value;
                    DidChangeValue("resizeWindow");
                    OnPropertyChanged(nameof(ResizeWindow));
                }
            }
        }

        /// <summary>
        /// Independent of RunAsDifferentUser below: this model allows the two flags in any
        /// combination.
        /// </summary>
        [Foundation.Export("runAsAdministrator")]
        public bool RunAsAdministrator
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.RunAsAdministrator;
            }
            set
            {
                if (powerShellConnection.RunAsAdministrator != value)
                {
                    WillChangeValue("runAsAdministrator");
                    powerShellConnection.RunAsAdministrator = value;
                    DidChangeValue("runAsAdministrator");
                    OnPropertyChanged(nameof(RunAsAdministrator));
                }
            }
        }

        /// <summary>
        /// The RunAsDomain, RunAsUsername and RunAsPassword values below are kept whatever this
        /// flag says. Turning it off does not clear them.
        /// </summary>
        [Foundation.Export("runAsDifferentUser")]
        public bool RunAsDifferentUser
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.RunAsDifferentUser;
            }
            set
            {
                if (powerShellConnection.RunAsDifferentUser != value)
                {
                    WillChangeValue("runAsDifferentUser");
                    powerShellConnection.RunAsDifferentUser = value;
                    DidChangeValue("runAsDifferentUser");
                    OnPropertyChanged(nameof(RunAsDifferentUser));
                }
            }
        }

        /// <summary>
        /// String pattern: with a connection, a null stored domain reads back as an empty string.
        /// </summary>
        [Foundation.Export("runAsDomain")]
        public string RunAsDomain
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.RunAsDomain == null)
                    return string.Empty;
                else
                    return powerShellConnection.RunAsDomain;
            }
            set
            {
                if (powerShellConnection.RunAsDomain != value)
                {
                    WillChangeValue("runAsDomain");
                    powerShellConnection.RunAsDomain = value;
                    DidChangeValue("runAsDomain");
                    OnPropertyChanged(nameof(RunAsDomain));
                }
            }
        }

        /// <summary>
        /// Stored separately from SafeRunAsPassword, and no conversion between the two happens in
        /// this class.
        /// </summary>
        [Foundation.Export("runAsPassword")]
        public string RunAsPassword
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.RunAsPassword == null)
                    return string.Empty;
                else
                    return powerShellConnection.RunAsPassword;
            }
            set
            {
                if (powerShellConnection.RunAsPassword != value)
                {
                    WillChangeValue("runAsPassword");
                    powerShellConnection.RunAsPassword = value;
                    DidChangeValue("runAsPassword");
                    OnPropertyChanged(nameof(RunAsPassword));
                }
            }
        }

        /// <summary>
        /// String pattern under the key "runAsUsername". The casing differs from the "userName" key
        /// further down.
        /// </summary>
        [Foundation.Export("runAsUsername")]
        public string RunAsUsername
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.RunAsUsername == null)
                    return string.Empty;
                else
                    return powerShellConnection.RunAsUsername;
            }
            set
            {
                if (powerShellConnection.RunAsUsername != value)
                {
                    WillChangeValue("runAsUsername");
                    powerShellConnection.RunAsUsername = value;
                    DidChangeValue("runAsUsername");
                    OnPropertyChanged(nameof(RunAsUsername));
                }
            }
        }

        /// <summary>
        /// A separate stored value, not derived from Password here. Writing one property never
        /// raises a notification for the other.
        /// </summary>
        [Foundation.Export("safePassword")]
        public string SafePassword
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.SafePassword == null)
                    return string.Empty;
                else
                    return powerShellConnection.SafePassword;
            }
            set
            {
                if (powerShellConnection.SafePassword != value)
                {
                    WillChangeValue("safePassword");
                    powerShellConnection.SafePassword = value;
                    DidChangeValue("safePassword");
                    OnPropertyChanged(nameof(SafePassword));
                }
            }
        }

        /// <summary>
        /// Like SafePassword, it is independent of its plain counterpart, RunAsPassword.
        /// </summary>
        [Foundation.Export("safeRunAsPassword")]
        public string SafeRunAsPassword
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.SafeRunAsPassword == null)
                    return string.Empty;
                else
                    return powerShellConnection.SafeRunAsPassword;
            }
            set
            {
                if (powerShellConnection.SafeRunAsPassword != value)
                {
                    WillChangeValue("safeRunAsPassword");
                    powerShellConnection.SafeRunAsPassword = value;
                    DidChangeValue("safeRunAsPassword");
                    OnPropertyChanged(nameof(SafeRunAsPassword));
                }
            }
        }

        /// <summary>
        /// Boolean pattern. See Mta: both flags can be true together in this model.
        /// </summary>
        [Foundation.Export("sta")]
        public bool Sta
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.Sta;
            }
            set
            {
                if (powerShellConnection.Sta != value)
                {
                    WillChangeValue("sta");
                    powerShellConnection.Sta = value;
                    DidChangeValue("sta");
                    OnPropertyChanged(nameof(Sta));
                }
            }
        }

        /// <summary>
        /// The exported key is "userName", with a capital N, and it must stay identical in the
        /// setter's KVO calls and in the switch.
        /// </summary>
        [Foundation.Export("userName")]
        public string UserName
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.UserName == null)
                    return string.Empty;
                else
                    return powerShellConnection.UserName;
            }
            set
            {
                if (powerShellConnection.UserName != value)
                {
                    WillChangeValue("userName");
                    powerShellConnection.UserName = value;
                    DidChangeValue("userName");
                    OnPropertyChanged(nameof(UserName));
                }
            }
        }

        /// <summary>
        /// Boolean pattern. The credential strings above are kept whatever this flag says.
        /// </summary>
        [Foundation.Export("useSessionCredentials")]
        public bool UseSessionCredentials
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.UseSessionCredentials;
            }
            set
            {
                if (powerShellConnection.UseSessionCredentials != value)
                {
                    WillChangeValue("useSessionCredentials");
                    powerShellConnection.UseSessionCredentials = value;
                    DidChangeValue("useSessionCredentials");
                    OnPropertyChanged(nameof(UseSessionCredentials));
                }
            }
        }
        
        /// <summary>
        /// The key "useSSL" keeps the capital letters of the C# name, and the switch entry matches
        /// it exactly.
        /// </summary>
        [Foundation.Export("useSSL")]
        public bool UseSSL
        {
            get
            {
                if (powerShellConnection == null)
                    return false;
                else
                    return powerShellConnection.UseSSL;
            }
            set
            {
                if (powerShellConnection.UseSSL != value)
                {
                    WillChangeValue("useSSL");
                    powerShellConnection.UseSSL = value;
                    DidChangeValue("useSSL");
                    OnPropertyChanged(nameof(UseSSL));
                }
            }
        }

        /// <summary>
        /// String pattern. A connection with no identifier set reads back as an empty string, not
        /// null.
        /// </summary>
        [Foundation.Export("windowsTerminalConnectionID")]
        public string WindowsTerminalConnectionID
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.WindowsTerminalConnectionID == null)
                    return string.Empty;
                else
                    return powerShellConnection.WindowsTerminalConnectionID;
            }
            set
            {
                if (powerShellConnection.WindowsTerminalConnectionID != value)
                {
                    WillChangeValue("windowsTerminalConnectionID");
                    powerShellConnection.WindowsTerminalConnectionID = value;
                    DidChangeValue("windowsTerminalConnectionID");
                    OnPropertyChanged(nameof(WindowsTerminalConnectionID));
                }
            }
        }

        /// <summary>
        /// Last of the exported properties. Any property added after it also needs a matching case
        /// in the switch below.
        /// </summary>
        [Foundation.Export("workingDirectory")]
        public string WorkingDirectory
        {
            get
            {
                if (powerShellConnection == null)
                    return null;
                else if (powerShellConnection.WorkingDirectory == null)
                    return string.Empty;
                else
                    return powerShellConnection.WorkingDirectory;
            }
            set
            {
                if (powerShellConnection.WorkingDirectory != value)
                {
                    WillChangeValue("workingDirectory");
                    powerShellConnection.WorkingDirectory = value;
                    DidChangeValue("workingDirectory");
                    OnPropertyChanged(nameof(WorkingDirectory));
                }
            }
        }
        
        /// <summary>
        /// Exported as the Objective-C class method Cocoa calls to decide whether to wrap a key's
        /// setter with automatic will/did notifications. The properties above send those
        /// notifications themselves, so automatic notification must be off for their keys to avoid
        /// a second pair per change.
        /// </summary>
        [Foundation.Export("automaticallyNotifiesObserversForKey:")]
        public static bool AutomaticallyNotifiesObserversForKey(string key)
        {
            // When the Foundation base implementation already turns off automatic notification for
            // the key, that answer stands and nothing below can turn it back on.
            if (!Foundation.NSObject.AutomaticallyNotifiesObserversForKey(key))
                return false;
            // The null check is needed because the static array is never assigned in this class.
            // Array.IndexOf gives -1 when the key is absent, so only a found key returns false
            // here.
            if (KeysIgnoringAutoNotification != null && Array.IndexOf(KeysIgnoringAutoNotification, key) >= 0)
                return false;            
            // Lists exactly the 38 keys exported above, one case each, so every property with
            // manual notifications is excluded from automatic ones. A key that is exported but
            // missing here would notify twice for each change.
            switch (key)
            {
                case "arguments":
                case "command":
                case "configurationName":
                case "debug":
                case "domain":
                case "embeddedScript":
                case "executionArguments":
                case "executionPolicy":
                case "fileName":
                case "hideWindow":
                case "host":
                case "interactive":
                case "isEmbeddedScript":
                case "loadRDMCmdLet":
                case "mta":
                case "noExit":
                case "noLogo":
                case "nonInteractive":
                case "noProfile":
                case "other":
                case "password":
                case "port":
                case "preConnectionBlob":
                case "remoteHost":
                case "resizeWindow":
                case "runAsAdministrator":
                case "runAsDifferentUser":
                case "runAsDomain":
                case "runAsPassword":
                case "runAsUsername":
                case "safePassword":
                case "safeRunAsPassword":
                case "sta":
                case "userName":
                case "useSessionCredentials":
                case "useSSL":
                case "windowsTerminalConnectionID":
                case "workingDirectory":
                    // For example, "port" reaches this case and returns false, so the only
                    // notifications for it are the WillChangeValue/DidChangeValue calls in the
                    // Port setter.
                    return false;
                default:
                    // Keys not exported by this class, such as any declared by the base class,
                    // keep automatic notification, provided the two earlier checks did not already
                    // return false.
                    return true;
            }
        }
    }
}
