/*
 * Exposes the state of one backing object, held in c06ed4042f4c1392e64e2e84dcedc2639, as exported
 * properties that serve both Cocoa key-value coding and .NET property-change listeners. Every
 * getter checks that field first and returns a neutral default when it is null: false, 0 or null.
 * Otherwise it reads the matching member of the backing object. String getters also turn a null
 * stored value into string.Empty, so a caller can tell a missing backing object (null) from an
 * unset value (empty). Every setter writes through only when the value differs, and wraps the
 * write in WillChangeValue and DidChangeValue before raising OnPropertyChanged, so both
 * notification channels see each real change once.
 */
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Client.Scaffolds
{
    public partial class SQLServerConnectionDataSourceModel : Foundation.NSObject, IConnectionDataSourceModel
    {
        /// <summary>
        /// The Export name is the key that Cocoa bindings and key-value observing use. It has to
        /// match the string passed to WillChangeValue and DidChangeValue in the setter, or
        /// observers of isReadOnly are not told about the change.
        /// </summary>
        [Export ("isReadOnly")]
        public bool IsReadOnly
        {
            get
            {
                // While the field is null, the flag reads as false instead of throwing, so a
                // binding that reads it in that state gets "not read-only".
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.IsReadOnly;
            }
            set
            {
                // The inequality test keeps a repeated assignment from producing events. For
                // example, assigning true while the stored flag is already true neither writes nor
                // notifies.
                if (c06ed4042f4c1392e64e2e84dcedc2639.IsReadOnly != value)
                {
                    // WillChangeValue has to come before the assignment and DidChangeValue after
                    // it. Key-value observing pairs the two calls around the change, and observers
                    // that ask for the prior value get it from the first call.
                    WillChangeValue ("isReadOnly");
                    c06ed4042f4c1392e64e2e84dcedc2639.IsReadOnly = value;
                    DidChangeValue ("isReadOnly");
                    // OnPropertyChanged takes the C# property name, while the two key-value calls
                    // take the lowercase exported key. If the property is renamed, update all
                    // three strings together.
                    OnPropertyChanged ("IsReadOnly");
                }
            }
        }

        /// <summary>
        /// Same read, compare and notify pattern as IsReadOnly. A null backing object reports false
        /// here too.
        /// </summary>
        [Export ("isReady")]
        public bool IsReady
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.IsReady;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.IsReady != value)
                {
                    WillChangeValue ("isReady");
                    c06ed4042f4c1392e64e2e84dcedc2639.IsReady = value;
                    DidChangeValue ("isReady");
                    OnPropertyChanged ("IsReady");
                }
            }
        }

        /// <summary>
        /// There is no setter, so this class never raises a change notification for
        /// isSecuritySupported. A binding picks up a new backing value only when it reads the key
        /// again.
        /// </summary>
        [Export ("isSecuritySupported")]
        public bool IsSecuritySupported
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.IsSecuritySupported;
            }

        }

        /// <summary>
        /// Read-only forwarder. It falls back to false when the backing object is absent.
        /// </summary>
        [Export ("isServerBackupSupported")]
        public bool IsServerBackupSupported
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.IsServerBackupSupported;
            }

        }

        /// <summary>
        /// The false default for a null backing object makes this read as "not an administrator" in
        /// that state.
        /// </summary>
        [Export ("isSystemAdministrator")]
        public bool IsSystemAdministrator
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.IsSystemAdministrator;
            }

        }

        /// <summary>
        /// Read-only, with no notification raised from this class. It returns false without a
        /// backing object.
        /// </summary>
        [Export ("isTwoFactorAvailable")]
        public bool IsTwoFactorAvailable
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.IsTwoFactorAvailable;
            }

        }

        /// <summary>
        /// Same read-only shape as IsTwoFactorAvailable, with a false default when the field is
        /// null.
        /// </summary>
        [Export ("isTwoFactorLocked")]
        public bool IsTwoFactorLocked
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.IsTwoFactorLocked;
            }

        }

        /// <summary>
        /// String getters separate two empty states. If the field is null, this returns null. If
        /// the field is set but the message is null, it returns "". Otherwise it returns the stored
        /// text unchanged.
        /// </summary>
        [Export ("lastSystemMessage")]
        public string LastSystemMessage
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.LastSystemMessage == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.LastSystemMessage;
            }
            set
            {
                // The comparison uses the raw stored value, not the empty form the getter reports.
                // So assigning "" over a stored null, or null over "", counts as a change and
                // notifies, even though the getter returns "" both before and after.
                if (c06ed4042f4c1392e64e2e84dcedc2639.LastSystemMessage != value)
                {
                    WillChangeValue ("lastSystemMessage");
                    c06ed4042f4c1392e64e2e84dcedc2639.LastSystemMessage = value;
                    DidChangeValue ("lastSystemMessage");
                    OnPropertyChanged ("LastSystemMessage");
                }
            }
        }

        /// <summary>
        /// Follows the same null-versus-empty rule and the same raw-value comparison as
        /// LastSystemMessage.
        /// </summary>
        [Export ("lockUICode")]
        public string LockUICode
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.LockUICode == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.LockUICode;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.LockUICode != value)
                {
                    WillChangeValue ("lockUICode");
                    c06ed4042f4c1392e64e2e84dcedc2639.LockUICode = value;
                    DidChangeValue ("lockUICode");
                    OnPropertyChanged ("LockUICode");
                }
            }
        }

        /// <summary>
        /// Read-only flag forwarded from the backing object. It is false when there is none.
        /// </summary>
        [Export ("masterPasswordEnabled")]
        public bool MasterPasswordEnabled
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.MasterPasswordEnabled;
            }

        }

        /// <summary>
        /// Without a backing object the count is 0, which callers cannot tell apart from a stored
        /// limit of 0.
        /// </summary>
        [Export ("maxUpgradeRetry")]
        public int MaxUpgradeRetry
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return 0;
                return c06ed4042f4c1392e64e2e84dcedc2639.MaxUpgradeRetry;
            }

        }

        /// <summary>
        /// Read-only forwarder that defaults to false.
        /// </summary>
        [Export ("mustFetchBadges")]
        public bool MustFetchBadges
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.MustFetchBadges;
            }

        }

        /// <summary>
        /// Read-only forwarder that defaults to false, so nothing reports a need to resolve while
        /// the field is null.
        /// </summary>
        [Export ("mustResolveSensitiveProperties")]
        public bool MustResolveSensitiveProperties
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.MustResolveSensitiveProperties;
            }

        }

        /// <summary>
        /// The string != operator compares content, so assigning an equal string that is a
        /// different instance raises no notifications.
        /// </summary>
        [Export ("name")]
        public string Name
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.Name == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.Name;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.Name != value)
                {
                    WillChangeValue ("name");
                    c06ed4042f4c1392e64e2e84dcedc2639.Name = value;
                    DidChangeValue ("name");
                    OnPropertyChanged ("Name");
                }
            }
        }

        /// <summary>
        /// Unlike Name, this has no setter. Its value can change only on the backing object, and
        /// this class does not announce such a change.
        /// </summary>
        [Export ("nameID")]
        public string NameID
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.NameID == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.NameID;
            }

        }

        /// <summary>
        /// Integer setter with the usual guard. For example, with a stored version of 3, assigning
        /// 4 raises the two key-value calls and OnPropertyChanged once, and assigning 3 afterwards
        /// raises nothing.
        /// </summary>
        [Export ("offlineVersion")]
        public int OfflineVersion
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return 0;
                return c06ed4042f4c1392e64e2e84dcedc2639.OfflineVersion;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.OfflineVersion != value)
                {
                    WillChangeValue ("offlineVersion");
                    c06ed4042f4c1392e64e2e84dcedc2639.OfflineVersion = value;
                    DidChangeValue ("offlineVersion");
                    OnPropertyChanged ("OfflineVersion");
                }
            }
        }

        /// <summary>
        /// Writable string property. Its getter gives null without a backing object and "" for a
        /// null stored name.
        /// </summary>
        [Export ("onlineBackupDataSourceName")]
        public string OnlineBackupDataSourceName
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.OnlineBackupDataSourceName == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.OnlineBackupDataSourceName;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.OnlineBackupDataSourceName != value)
                {
                    WillChangeValue ("onlineBackupDataSourceName");
                    c06ed4042f4c1392e64e2e84dcedc2639.OnlineBackupDataSourceName = value;
                    DidChangeValue ("onlineBackupDataSourceName");
                    OnPropertyChanged ("OnlineBackupDataSourceName");
                }
            }
        }

        /// <summary>
        /// Passes the stored password through in both directions without changing it. A null stored
        /// password reads as string.Empty.
        /// </summary>
        [Export ("password")]
        public string Password
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.Password == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.Password;
            }
            set
            {
                // Same raw-value comparison as the other string setters, so switching between null
                // and "" still notifies.
                if (c06ed4042f4c1392e64e2e84dcedc2639.Password != value)
                {
                    WillChangeValue ("password");
                    c06ed4042f4c1392e64e2e84dcedc2639.Password = value;
                    DidChangeValue ("password");
                    OnPropertyChanged ("Password");
                }
            }
        }

        /// <summary>
        /// Writable string forwarder under the key privateVaultFileName, with the same
        /// null-versus-empty getter rule.
        /// </summary>
        [Export ("privateVaultFileName")]
        public string PrivateVaultFileName
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultFileName == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultFileName;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultFileName != value)
                {
                    WillChangeValue ("privateVaultFileName");
                    c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultFileName = value;
                    DidChangeValue ("privateVaultFileName");
                    OnPropertyChanged ("PrivateVaultFileName");
                }
            }
        }

        /// <summary>
        /// Passes the stored value through without changing it. The getter distinguishes a missing
        /// backing object (null) from an unset value ("").
        /// </summary>
        [Export ("privateVaultMasterKeyPassword")]
        public string PrivateVaultMasterKeyPassword
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultMasterKeyPassword == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultMasterKeyPassword;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultMasterKeyPassword != value)
                {
                    WillChangeValue ("privateVaultMasterKeyPassword");
                    c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultMasterKeyPassword = value;
                    DidChangeValue ("privateVaultMasterKeyPassword");
                    OnPropertyChanged ("PrivateVaultMasterKeyPassword");
                }
            }
        }

        /// <summary>
        /// Read-only flag. Only the related prompt flag below can be set through this class.
        /// </summary>
        [Export ("privateVaultMode")]
        public bool PrivateVaultMode
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultMode;
            }

        }

        /// <summary>
        /// Writable flag. Assigning the current value is ignored, and a real change raises all
        /// three notifications in the fixed order.
        /// </summary>
        [Export ("privateVaultPromptForMasterKeyPassword")]
        public bool PrivateVaultPromptForMasterKeyPassword
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultPromptForMasterKeyPassword;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultPromptForMasterKeyPassword != value)
                {
                    WillChangeValue ("privateVaultPromptForMasterKeyPassword");
                    c06ed4042f4c1392e64e2e84dcedc2639.PrivateVaultPromptForMasterKeyPassword = value;
                    DidChangeValue ("privateVaultPromptForMasterKeyPassword");
                    OnPropertyChanged ("PrivateVaultPromptForMasterKeyPassword");
                }
            }
        }

        /// <summary>
        /// Boolean forwarder with a setter. It reads as false while the backing object is null.
        /// </summary>
        [Export ("promptForOfflineMode")]
        public bool PromptForOfflineMode
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.PromptForOfflineMode;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.PromptForOfflineMode != value)
                {
                    WillChangeValue ("promptForOfflineMode");
                    c06ed4042f4c1392e64e2e84dcedc2639.PromptForOfflineMode = value;
                    DidChangeValue ("promptForOfflineMode");
                    OnPropertyChanged ("PromptForOfflineMode");
                }
            }
        }

        /// <summary>
        /// Same guarded setter pattern. The exported key protectWithFingerprint must match the
        /// strings used in the setter.
        /// </summary>
        [Export ("protectWithFingerprint")]
        public bool ProtectWithFingerprint
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.ProtectWithFingerprint;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.ProtectWithFingerprint != value)
                {
                    WillChangeValue ("protectWithFingerprint");
                    c06ed4042f4c1392e64e2e84dcedc2639.ProtectWithFingerprint = value;
                    DidChangeValue ("protectWithFingerprint");
                    OnPropertyChanged ("ProtectWithFingerprint");
                }
            }
        }

        /// <summary>
        /// Writable flag with a false default. A binding that observes rememberCredentialsVisible
        /// is told about each real change.
        /// </summary>
        [Export ("rememberCredentialsVisible")]
        public bool RememberCredentialsVisible
        {
            get
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return false;
                return c06ed4042f4c1392e64e2e84dcedc2639.RememberCredentialsVisible;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.RememberCredentialsVisible != value)
                {
                    WillChangeValue ("rememberCredentialsVisible");
                    c06ed4042f4c1392e64e2e84dcedc2639.RememberCredentialsVisible = value;
                    DidChangeValue ("rememberCredentialsVisible");
                    OnPropertyChanged ("RememberCredentialsVisible");
                }
            }
        }

        /// <summary>
        /// String property whose getter returns null without a backing object, "" for a null stored
        /// ID, and the stored ID otherwise.
        /// </summary>
        [Export ("repositoryID")]
        public string RepositoryID
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.RepositoryID == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.RepositoryID;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.RepositoryID != value)
                {
                    WillChangeValue ("repositoryID");
                    c06ed4042f4c1392e64e2e84dcedc2639.RepositoryID = value;
                    DidChangeValue ("repositoryID");
                    OnPropertyChanged ("RepositoryID");
                }
            }
        }

        /// <summary>
        /// Read-only string. It yields "" when the backing object holds no value and null when
        /// there is no backing object.
        /// </summary>
        [Export ("resolvedDatabase")]
        public string ResolvedDatabase
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.ResolvedDatabase == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.ResolvedDatabase;
            }

        }

        /// <summary>
        /// Same read-only, null-versus-empty behaviour as ResolvedDatabase.
        /// </summary>
        [Export ("resolvedServer")]
        public string ResolvedServer
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.ResolvedServer == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.ResolvedServer;
            }

        }

        /// <summary>
        /// Writable string forwarder. The exported key keeps the lowercase "k" spelling, so
        /// key-value observers must use safeBackupMasterkey exactly.
        /// </summary>
        [Export ("safeBackupMasterkey")]
        public string SafeBackupMasterkey
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.SafeBackupMasterkey == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.SafeBackupMasterkey;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.SafeBackupMasterkey != value)
                {
                    WillChangeValue ("safeBackupMasterkey");
                    c06ed4042f4c1392e64e2e84dcedc2639.SafeBackupMasterkey = value;
                    DidChangeValue ("safeBackupMasterkey");
                    OnPropertyChanged ("SafeBackupMasterkey");
                }
            }
        }

        /// <summary>
        /// Writable string forwarder with the standard guard and notification sequence.
        /// </summary>
        [Export ("safeBeforeConnectVPNPassword")]
        public string SafeBeforeConnectVPNPassword
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.SafeBeforeConnectVPNPassword == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.SafeBeforeConnectVPNPassword;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.SafeBeforeConnectVPNPassword != value)
                {
                    WillChangeValue ("safeBeforeConnectVPNPassword");
                    c06ed4042f4c1392e64e2e84dcedc2639.SafeBeforeConnectVPNPassword = value;
                    DidChangeValue ("safeBeforeConnectVPNPassword");
                    OnPropertyChanged ("SafeBeforeConnectVPNPassword");
                }
            }
        }

        /// <summary>
        /// Last of the writable strings, with the same rules: null without a backing object, "" for
        /// a null stored value, and notifications only when the raw stored value differs.
        /// </summary>
        [Export ("safeDBLoginPassword")]
        public string SafeDBLoginPassword
        {
            get
            {
                if(c06ed4042f4c1392e64e2e84dcedc2639 == null)
                    return null;
                if(c06ed4042f4c1392e64e2e84dcedc2639.SafeDBLoginPassword == null)
                    return string.Empty;
                return c06ed4042f4c1392e64e2e84dcedc2639.SafeDBLoginPassword;
            }
            set
            {
                if (c06ed4042f4c1392e64e2e84dcedc2639.SafeDBLoginPassword != value)
                {
                    WillChangeValue ("safeDBLoginPassword");
                    c06ed4042f4c1392e64e2e84dcedc2639.SafeDBLoginPassword = value;
                    DidChangeValue ("safeDBLoginPassword");
                    OnPropertyChanged ("SafeDBLoginPassword");
                }
            }
        }

    }
}
