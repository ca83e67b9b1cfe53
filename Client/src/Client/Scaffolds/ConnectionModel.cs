/*
 * Wraps a business-layer Connection in an NSObject so that Cocoa bindings and .NET listeners can
 * read and edit its settings through one object. Each exported property forwards to the member of
 * the same name on the wrapped connection. Getters fall back to false, 0 or null when no
 * connection is held, and string getters turn a stored null into an empty string. Setters change
 * the connection only when the value differs: they wrap the assignment in key-value-observing
 * will/did notifications under the exported key, then raise PropertyChanged under the C# property
 * name. Instances created by the native runtime get a fresh empty connection, while managed
 * callers pass in their own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    public partial class ConnectionModel : NSObject
    {
        #region Fields
        
        /// <summary>
        /// Backing object that every exported property reads and writes directly. A change made on
        /// this Connection without going through these setters sends neither the KVO notifications
        /// nor PropertyChanged.
        /// </summary>
        private Connection _connection;
        
        private static readonly string[] _stringTable;
        
        private NSArray _choices01;
        
        private NSArray _choices02;
        
        private NSArray _choices03;
        
        private NSArray _choices04;
        
        private NSArray _choices05;
        
        private NSArray _choices06;
        
        private NSArray _choices07;
        
        private NSArray _choices08;
        
        private NSArray _choices09;
        
        private NSArray _choices10;
        
        private NSArray _choices11;
        
        private NSArray _choices12;
        
        private NSArray _choices13;
        
        private NSArray _choices14;
        
        private NSArray _choices15;
        
        private NSArray _choices16;
        
        private NSArray _choices17;
        
        private NSArray _choices18;
        
        private List _choiceList;
        
        private NSArray _choices19;
        
        private NSArray _choices20;
        
        private NSArray _choices21;
        
        private NSArray _choices22;
        
        private NSArray _choices23;
        
        private AwsConnectionModel _awsModel;
        
        private AzureStorageConnectionModel _azureStorageModel;
        
        private BeyondTrustPasswordSafeConsoleConnectionModel _beyondTrustPasswordSafeConsoleModel;
        
        private CitrixConnectionModel _citrixModel;
        
        private CmdConnectionModel _cmdModel;
        
        /// <summary>
        /// Holds further ConnectionModel instances of this same wrapper type, so models can form a
        /// tree of connections.
        /// </summary>
        private ConnectionModel[] _children;
        
        private CredentialsConnectionModel _credentialsModel;
        
        private CyberArkPSMConnectionModel _cyberArkPsmModel;
        
        private DataEntryConnectionModel _dataEntryModel;
        
        private DocumentConnectionModel _documentModel;
        
        private DropBoxConnectionModel _dropBoxModel;
        
        private ConnectionEventsModel _eventsModel;
        
        private FileExplorerConnectionModel _fileExplorerModel;
        
        private FtpConnectionModel _ftpModel;
        
        private GoogleDriveConnectionModel _googleDriveModel;
        
        private GoToAssistConnectionModel _goToAssistModel;
        
        private GroupConnectionModel _groupModel;
        
        private HostConnectionModel _hostModel;
        
        private HyperVConnectionModel _hyperVModel;
        
        private IDracConnectionModel _iDracModel;
        
        private ILOConnectionModel _iloModel;
        
        private IntelConnectionModel _intelModel;
        
        private InventoryReportConnectionModel _inventoryReportModel;
        
        private ITermConnectionModel _iTermModel;
        
        private JumpConnectionModel _jumpModel;
        
        private JumpDesktopConnectionModel _jumpDesktopModel;
        
        private LogMeInConnectionModel _logMeInModel;
        
        private ConnectionMetaInformationModel _metaInformationModel;
        
        private ConnectionOTPModel _otpModel;
        
        private PlayListConnectionModel _playListModel;
        
        private ProxyTunnelConnectionModel _proxyTunnelModel;
        
        private ProxyTunnelConnectionMacModel _proxyTunnelMacModel;
        
        private PuttyConnectionModel _puttyModel;
        
        private RDPConnectionModel _rdpModel;
        
        private RecordingConnectionModel _recordingModel;
        
        private RemoteCommandConnectionModel _remoteCommandModel;
        
        private RootConnectionModel _rootModel;
        
        private S3ConnectionModel _s3Model;
        
        private ScpConnectionModel _scpModel;
        
        private ScreenConnectConnectionModel _screenConnectModel;
        
        private ScriptConnectionModel _scriptModel;
        
        private SecurityConnectionModel _securityModel;
        
        private SkyDriveConnectionModel _skyDriveModel;
        
        private SmartFolderConnectionModel _smartFolderModel;
        
        private SpiceworksConnectionModel _spiceworksModel;
        
        private SplunkConnectionModel _splunkModel;
        
        private SyncConnectionModel _syncModel;
        
        private TeamViewerConnectionModel _teamViewerModel;
        
        private TemplateConnectionModel _templateModel;
        
        private TerminalConnectionModel _terminalModel;
        
        private TerminalConnectionMacModel _terminalMacModel;
        
        private ToolConnectionModel _toolModel;
        
        private VMRCConnectionModel _vmrcModel;
        
        private VMWareConnectionModel _vmwareModel;
        
        private VNCConnectionModel _vncModel;
        
        private VPNConnectionModel _vpnModel;
        
        private VPNConnectionMacModel _vpnMacModel;
        
        private WaykConnectionModel _waykModel;
        
        private WaykDenConnectionModel _waykDenModel;
        
        private WebConnectionModel _webModel;
        
        private WebDavConnectionModel _webDavModel;
        
        private XenServerConnectionModel _xenServerModel;
        
        private byte[] _cachedBytes;
        
        private string _name = string.Empty;
        
        private int _objectId = -1;
        #endregion
        
        #region Constructors
        
        /// <summary>
        /// Used when the Objective-C side needs a managed wrapper for a native object. It creates
        /// an empty Connection so that every getter and setter has a non-null target from the
        /// start.
        /// </summary>
        public ConnectionModel(IntPtr handle) : base(handle)
        {
            _connection = new Connection();
        }
        
        /// <summary>
        /// Keeps a reference to the caller's connection rather than building a new one, so edits
        /// made through this model land on that same object. Unlike the handle constructor it does
        /// not substitute an empty Connection. If null is passed, the getters return their
        /// defaults, but each setter reads _connection without a check and needs a non-null
        /// connection.
        /// </summary>
        public ConnectionModel(Daldevel.RemoteDesktopManager.Business.Connection connection)
        {
            _connection = connection;
        }
        
        #endregion
        
        /// <summary>
        /// Serves .NET listeners alongside KVO. Its names are the PascalCase C# property names,
        /// while the KVO keys are the camelCase Export strings, so each kind of listener must use
        /// its own convention.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Sends only the property name, not the value, so a handler reads the property again to
        /// learn what changed to.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            // When no handler is attached the null-conditional skips the call, so setters can
            // raise the event without checking first.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        
        /// <summary>
        /// Export publishes the property to Objective-C under the key "allowClipboard". The setter
        /// passes this exact string to WillChangeValue and DidChangeValue, and observers registered
        /// for that key rely on the match.
        /// </summary>
        [Export(@"allowClipboard")]
        public bool AllowClipboard
        {
            // A missing connection reads as false, so bound controls show an unchecked state
            // instead of failing.
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.AllowClipboard;
            }
            set {
                // Writes that do not change the value are ignored, so no notifications go out.
                // This stops a bound control that writes back the value it just displayed from
                // starting another round of notifications.
                if (_connection.AllowClipboard != value) {
                    // Sent before the assignment so that observers asking for the old value still
                    // receive the previous setting.
                    WillChangeValue("allowClipboard");
                    _connection.AllowClipboard = value;
                    // Sent only after the connection holds the new value, so observers that
                    // re-read the property see the update.
                    DidChangeValue("allowClipboard");
                    // Raised last, after the KVO pair, with the C# name rather than the KVO key.
                    OnPropertyChanged("AllowClipboard");
                }
            }
        }
        
        /// <summary>
        /// Follows the same read-default-false and compare-then-notify pattern as AllowClipboard,
        /// keyed as "allowPasswordVariable".
        /// </summary>
        [Export(@"allowPasswordVariable")]
        public bool AllowPasswordVariable
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.AllowPasswordVariable;
            }
            set {
                if (_connection.AllowPasswordVariable != value) {
                    WillChangeValue("allowPasswordVariable");
                    _connection.AllowPasswordVariable = value;
                    DidChangeValue("allowPasswordVariable");
                    OnPropertyChanged("AllowPasswordVariable");
                }
            }
        }
        
        /// <summary>
        /// Same forwarding pattern, keyed as "allowViewPasswordAction". The getter's false default
        /// also applies when no connection is held.
        /// </summary>
        [Export(@"allowViewPasswordAction")]
        public bool AllowViewPasswordAction
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.AllowViewPasswordAction;
            }
            set {
                if (_connection.AllowViewPasswordAction != value) {
                    WillChangeValue("allowViewPasswordAction");
                    _connection.AllowViewPasswordAction = value;
                    DidChangeValue("allowViewPasswordAction");
                    OnPropertyChanged("AllowViewPasswordAction");
                }
            }
        }
        
        /// <summary>
        /// The Export key, the setter's KVO strings and the Connection member all use this exact
        /// spelling. If one of the strings is changed without the others, observers of the key stop
        /// receiving notifications.
        /// </summary>
        [Export(@"alternalteHostVPNBefore")]
        public bool AlternalteHostVPNBefore
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.AlternalteHostVPNBefore;
            }
            set {
                if (_connection.AlternalteHostVPNBefore != value) {
                    WillChangeValue("alternalteHostVPNBefore");
                    _connection.AlternalteHostVPNBefore = value;
                    DidChangeValue("alternalteHostVPNBefore");
                    OnPropertyChanged("AlternalteHostVPNBefore");
                }
            }
        }
        
        /// <summary>
        /// Boolean flag forwarded unchanged, keyed as "alternateHostAllowCustomHost".
        /// </summary>
        [Export(@"alternateHostAllowCustomHost")]
        public bool AlternateHostAllowCustomHost
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.AlternateHostAllowCustomHost;
            }
            set {
                if (_connection.AlternateHostAllowCustomHost != value) {
                    WillChangeValue("alternateHostAllowCustomHost");
                    _connection.AlternateHostAllowCustomHost = value;
                    DidChangeValue("alternateHostAllowCustomHost");
                    OnPropertyChanged("AlternateHostAllowCustomHost");
                }
            }
        }
        
        /// <summary>
        /// String getters separate two cases: no connection gives null, and a connection whose
        /// value is null gives an empty string. For example, with a connection whose AlternateHosts
        /// is null, the getter returns "", so text fields never receive a nil string.
        /// </summary>
        [Export(@"alternateHosts")]
        public string AlternateHosts
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.AlternateHosts ?? string.Empty;
            }
            set {
                // The comparison uses the raw stored value, not the empty string the getter shows.
                // So if the connection holds null and a bound field writes "", then null != "" is
                // true, the notifications fire and "" is stored.
                if (_connection.AlternateHosts != value) {
                    WillChangeValue("alternateHosts");
                    _connection.AlternateHosts = value;
                    DidChangeValue("alternateHosts");
                    OnPropertyChanged("AlternateHosts");
                }
            }
        }
        
        /// <summary>
        /// Read-only, with no setter, so this class never sends change notifications for
        /// "alternateHostsResolved". Observers see a new value only when they read the property
        /// again.
        /// </summary>
        [Export(@"alternateHostsResolved")]
        public string AlternateHostsResolved
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.AlternateHostsResolved ?? string.Empty;
            }
        }
        
        /// <summary>
        /// Same null-to-empty getter and raw-value comparison as AlternateHosts, keyed as
        /// "alternateShell".
        /// </summary>
        [Export(@"alternateShell")]
        public string AlternateShell
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.AlternateShell ?? string.Empty;
            }
            set {
                if (_connection.AlternateShell != value) {
                    WillChangeValue("alternateShell");
                    _connection.AlternateShell = value;
                    DidChangeValue("alternateShell");
                    OnPropertyChanged("AlternateShell");
                }
            }
        }
        
        /// <summary>
        /// Boolean forwarded with the same default of false when no connection is held.
        /// </summary>
        [Export(@"alwaysAskForResources")]
        public bool AlwaysAskForResources
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.AlwaysAskForResources;
            }
            set {
                if (_connection.AlwaysAskForResources != value) {
                    WillChangeValue("alwaysAskForResources");
                    _connection.AlwaysAskForResources = value;
                    DidChangeValue("alwaysAskForResources");
                    OnPropertyChanged("AlwaysAskForResources");
                }
            }
        }
        
        /// <summary>
        /// Read-only like AlternateHostsResolved: the connection supplies the label text, and
        /// nothing here raises a notification for "attachmentCountLabel".
        /// </summary>
        [Export(@"attachmentCountLabel")]
        public string AttachmentCountLabel
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.AttachmentCountLabel ?? string.Empty;
            }
        }
        
        /// <summary>
        /// Boolean forwarded unchanged, keyed as "automaticallyClose".
        /// </summary>
        [Export(@"automaticallyClose")]
        public bool AutomaticallyClose
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.AutomaticallyClose;
            }
            set {
                if (_connection.AutomaticallyClose != value) {
                    WillChangeValue("automaticallyClose");
                    _connection.AutomaticallyClose = value;
                    DidChangeValue("automaticallyClose");
                    OnPropertyChanged("AutomaticallyClose");
                }
            }
        }
        
        /// <summary>
        /// With no connection the getter returns 0, which cannot be told apart from a stored
        /// interval of 0. The setter stores any int, including negative values, because it checks
        /// no range.
        /// </summary>
        [Export(@"automaticallyCloseInterval")]
        public int AutomaticallyCloseInterval
        {
            get {
                if (_connection == null) {
                    return 0;
                }
                
                return _connection.AutomaticallyCloseInterval;
            }
            set {
                if (_connection.AutomaticallyCloseInterval != value) {
                    WillChangeValue("automaticallyCloseInterval");
                    _connection.AutomaticallyCloseInterval = value;
                    DidChangeValue("automaticallyCloseInterval");
                    OnPropertyChanged("AutomaticallyCloseInterval");
                }
            }
        }
        
        /// <summary>
        /// Boolean forwarded unchanged, keyed as "autoReconnection".
        /// </summary>
        [Export(@"autoReconnection")]
        public bool AutoReconnection
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.AutoReconnection;
            }
            set {
                if (_connection.AutoReconnection != value) {
                    WillChangeValue("autoReconnection");
                    _connection.AutoReconnection = value;
                    DidChangeValue("autoReconnection");
                    OnPropertyChanged("AutoReconnection");
                }
            }
        }
        
        /// <summary>
        /// The string passes to the connection exactly as written. Neither notification carries the
        /// value itself, so listeners must read the getter to obtain it.
        /// </summary>
        [Export(@"clearTextPassword")]
        public string ClearTextPassword
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.ClearTextPassword ?? string.Empty;
            }
            set {
                // The C# != on strings compares contents ordinally, so assigning an identical
                // password string sends no notifications.
                if (_connection.ClearTextPassword != value) {
                    WillChangeValue("clearTextPassword");
                    _connection.ClearTextPassword = value;
                    DidChangeValue("clearTextPassword");
                    OnPropertyChanged("ClearTextPassword");
                }
            }
        }
        
        /// <summary>
        /// Same null-to-empty reading as the other string properties. A stored null therefore shows
        /// as an empty field, and clearing that field stores "" rather than null.
        /// </summary>
        [Export(@"clearTextPrivateKeyData")]
        public string ClearTextPrivateKeyData
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.ClearTextPrivateKeyData ?? string.Empty;
            }
            set {
                if (_connection.ClearTextPrivateKeyData != value) {
                    WillChangeValue("clearTextPrivateKeyData");
                    _connection.ClearTextPrivateKeyData = value;
                    DidChangeValue("clearTextPrivateKeyData");
                    OnPropertyChanged("ClearTextPrivateKeyData");
                }
            }
        }
        
        /// <summary>
        /// The color is kept as a string and passed through without parsing. Whatever text the
        /// connection holds is what observers receive.
        /// </summary>
        [Export(@"color")]
        public string Color
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.Color ?? string.Empty;
            }
            set {
                if (_connection.Color != value) {
                    WillChangeValue("color");
                    _connection.Color = value;
                    DidChangeValue("color");
                    OnPropertyChanged("Color");
                }
            }
        }
        
        /// <summary>
        /// Forwarded string, keyed as "commandLine". Writing an empty string over a stored null
        /// counts as a change, as traced for AlternateHosts.
        /// </summary>
        [Export(@"commandLine")]
        public string CommandLine
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.CommandLine ?? string.Empty;
            }
            set {
                if (_connection.CommandLine != value) {
                    WillChangeValue("commandLine");
                    _connection.CommandLine = value;
                    DidChangeValue("commandLine");
                    OnPropertyChanged("CommandLine");
                }
            }
        }
        
        /// <summary>
        /// Boolean forwarded unchanged, keyed as "commandLineWaitForApplicationToExit".
        /// </summary>
        [Export(@"commandLineWaitForApplicationToExit")]
        public bool CommandLineWaitForApplicationToExit
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.CommandLineWaitForApplicationToExit;
            }
            set {
                if (_connection.CommandLineWaitForApplicationToExit != value) {
                    WillChangeValue("commandLineWaitForApplicationToExit");
                    _connection.CommandLineWaitForApplicationToExit = value;
                    DidChangeValue("commandLineWaitForApplicationToExit");
                    OnPropertyChanged("CommandLineWaitForApplicationToExit");
                }
            }
        }
        
        /// <summary>
        /// Forwarded string with the usual null-to-empty getter. The path is stored as given, with
        /// no check that the directory exists.
        /// </summary>
        [Export(@"commandLineWorkingDirectory")]
        public string CommandLineWorkingDirectory
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.CommandLineWorkingDirectory ?? string.Empty;
            }
            set {
                if (_connection.CommandLineWorkingDirectory != value) {
                    WillChangeValue("commandLineWorkingDirectory");
                    _connection.CommandLineWorkingDirectory = value;
                    DidChangeValue("commandLineWorkingDirectory");
                    OnPropertyChanged("CommandLineWorkingDirectory");
                }
            }
        }
        
        /// <summary>
        /// The URL is stored exactly as typed, and no format check happens in this class before the
        /// assignment.
        /// </summary>
        [Export(@"confluenceDocumentationUrl")]
        public string ConfluenceDocumentationUrl
        {
            get {
                if (_connection == null) {
                    return null;
                }
                
                return _connection.ConfluenceDocumentationUrl ?? string.Empty;
            }
            set {
                if (_connection.ConfluenceDocumentationUrl != value) {
                    WillChangeValue("confluenceDocumentationUrl");
                    _connection.ConfluenceDocumentationUrl = value;
                    DidChangeValue("confluenceDocumentationUrl");
                    OnPropertyChanged("ConfluenceDocumentationUrl");
                }
            }
        }
        
        /// <summary>
        /// Boolean forwarded unchanged, keyed as "confluenceIgnoreCertificateAuthentication". A
        /// missing connection reads as false.
        /// </summary>
        [Export(@"confluenceIgnoreCertificateAuthentication")]
        public bool ConfluenceIgnoreCertificateAuthentication
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.ConfluenceIgnoreCertificateAuthentication;
            }
            set {
                if (_connection.ConfluenceIgnoreCertificateAuthentication != value) {
                    WillChangeValue("confluenceIgnoreCertificateAuthentication");
                    _connection.ConfluenceIgnoreCertificateAuthentication = value;
                    DidChangeValue("confluenceIgnoreCertificateAuthentication");
                    OnPropertyChanged("ConfluenceIgnoreCertificateAuthentication");
                }
            }
        }
        
        /// <summary>
        /// The last of the boolean pass-throughs, keyed as "confluenceIgnoreCertificateErrors".
        /// Like every setter here, it needs a non-null connection.
        /// </summary>
        [Export(@"confluenceIgnoreCertificateErrors")]
        public bool ConfluenceIgnoreCertificateErrors
        {
            get {
                if (_connection == null) {
                    return false;
                }
                
                return _connection.ConfluenceIgnoreCertificateErrors;
            }
            set {
                if (_connection.ConfluenceIgnoreCertificateErrors != value) {
                    WillChangeValue("confluenceIgnoreCertificateErrors");
                    _connection.ConfluenceIgnoreCertificateErrors = value;
                    DidChangeValue("confluenceIgnoreCertificateErrors");
                    OnPropertyChanged("ConfluenceIgnoreCertificateErrors");
                }
            }
        }
    }
}
