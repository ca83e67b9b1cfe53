/*
 * Holds the stored settings of a tool connection. It keeps credential groups for the tool itself,
 * for the IntelAMT management and KVM sides, and two nested CredentialModeInfo objects. The
 * XmlIgnore attributes show it is written with XmlSerializer. Each plaintext password property is
 * ignored by the serializer; it encrypts into, or decrypts from, a matching Safe* string, and that
 * string is what gets stored. All three use EncryptionManager with the one key from
 * GetPasswordEncryptionKey. The ILO and Spiceworks credential objects are created lazily, dropped
 * by ResetCachedData, deep-copied by Clone and written only when their *Specified property is
 * true.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable()]
    public partial class ToolConnection : BaseConnection
    {
        /// <summary>
        /// Every string is set to empty so that none starts as null, and each value matches its
        /// DefaultValue attribute. XmlSerializer leaves out a member that equals its DefaultValue
        /// when writing and does not assign it when reading, so these assignments are what an
        /// omitted member loads as.
        /// </summary>
        public ToolConnection()
        {
            this.PreparedPassword = string.Empty;
            this.PreparedDomain = string.Empty;
            this.PreparedUserName = string.Empty;

            this.Host = string.Empty;
            // This goes through the encrypting setter, which stores an empty SafePassword for an
            // empty value instead of encrypting it. The two IntelAMT password lines below work the
            // same way.
            this.Password = string.Empty;
            this.Domain = string.Empty;
            this.UserName = string.Empty;

            this.ConnectionSubType = string.Empty;
            this.CredentialSource = ToolCredentialSource.None;

            this.TemplateID = string.Empty;
            this.TemplateName = string.Empty;

            this.OtherParameters = string.Empty;

            this.CredentialConnectionID = string.Empty;
            this.CredentialConnectionGroup = string.Empty;
            this.CredentialDynamicValue = string.Empty;
            this.CredentialDynamicDescription = string.Empty;

            this.AvailableInDashboard = true;


            this.IntelAMTDisplayMode = ConnectionDisplayMode.Default;
            this.IntelAMTWebSecurityType = IntelAMTWebSecurityType.Default;
            this.IntelAMTAuthMethodType = IntelAMTAuthMethodType.Default;
            this.IntelAMTCredentialSource = ToolCredentialSource.None;
            this.IntelAMTPassword = string.Empty;
            this.IntelAMTUserName = string.Empty;
            this.IntelAMTCredentialConnectionID = string.Empty;
            this.IntelAMTCredentialDynamicValue = string.Empty;
            this.IntelAMTCredentialDynamicDescription = string.Empty;
            this.IntelAMTCredentialConnectionGroup = string.Empty;
            this.IntelAMTSafePassword = string.Empty;
            this.IntelAMTPromptForCredentials = false;

            this.IntelAMTKVMDisplayMode = ConnectionDisplayMode.Default;
            this.IntelAMTKVMRedirectionType = IntelAMTKVMRedirectionType.Default;
            this.IntelAMTKVMVNCType = VNCType.Configured;
            // The tool and IntelAMT groups start at None, but the KVM side starts at
            // SameAsManagement.
            this.IntelAMTKVMCredentialSource = ToolCredentialSource.SameAsManagement;
            this.IntelAMTKVMUserName = string.Empty;
            this.IntelAMTKVMPassword = string.Empty;
            this.IntelAMTKVMPromptForPassword = false;
            this.IntelAMTKVMCredentialConnectionID = string.Empty;
            this.IntelAMTKVMCredentialDynamicValue = string.Empty;
            this.IntelAMTKVMCredentialDynamicDescription = string.Empty;
            this.IntelAMTKVMCredentialConnectionGroup = string.Empty;
            this.IntelAMTKVMSafePassword = string.Empty;
            this.IntelAMTKVMPromptForCredentials = false;

            this.ILODisplayMode = ConnectionDisplayMode.Default;

            this.DatabaseQuery = string.Empty;
            this.DatabaseQueryExpectedResult = DatabaseQueryExpectedResultType.DataReport;
           

            this.AutoHotKeyErrorStdOut = false;
            this.AutoHotKeyForce = true;
            this.AutoHotKeyRestart = false;

            this.WMIQuery = string.Empty;
            // The double backslash is a C# escape, so the stored namespace holds a single
            // backslash.
            this.WMINamespace = "root\\cimv2";
        }

        [DefaultValue(false)]
        public bool AllowBatchExecute { get; set; }

        [DefaultValue(false)]
        public bool AllowCredentialsToToolsAddOn { get; set; }

        [DefaultValue(false)]
        public bool AllowRunViaAgent { get; set; }

        /// <summary>
        /// Computed from ConnectionType alone and marked XmlIgnore, so it is never stored. It is
        /// true for exactly four types (PSExec, PowerShell, WMI and SSHCommandLine) and false for
        /// all others, including the CommandLine default.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore ]
        public bool AlwaysRequireHost
        {
            get
            {
                return ConnectionType == SessionToolConnectionType.PSExec
                || ConnectionType == SessionToolConnectionType.PowerShell
                || ConnectionType == SessionToolConnectionType.WMI
                || ConnectionType == SessionToolConnectionType.SSHCommandLine;
            }
        }
        
        [DefaultValue(ApplicationToolConnectionType.CommandLine)]
        public ApplicationToolConnectionType ApplicationToolConnectionType { get; set; }

        [DefaultValue(false)]
        public bool AutoHotKeyErrorStdOut { get; set; }

        [DefaultValue(true)]
        public bool AutoHotKeyForce { get; set; }

        [DefaultValue(false)]
        public bool AutoHotKeyRestart { get; set; }

        [DefaultValue(false)]
        public bool AutomaticallyOpenTargetConnection { get; set; }

        [DefaultValue(true)]
        public bool AvailableInDashboard { get; set; }

        [DefaultValue(false)]
        public bool CloseTargetConnectionAfterExecution { get; set; }

        [DefaultValue("")]
        public string ConnectionSubType { get; set; }

        [DefaultValue(SessionToolConnectionType.CommandLine)]
        public SessionToolConnectionType ConnectionType { get; set; }

        [DefaultValue(false)]
        public bool ControlUpIsSupported { get; set; }

        [DefaultValue("")]
        public string CredentialConnectionGroup { get; set; }

        [DefaultValue("")]
        public string CredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string CredentialDynamicDescription { get; set; }

        [DefaultValue("")]
        public string CredentialDynamicValue { get; set; }
        
        [DefaultValue(ToolCredentialSource.None)]
        public ToolCredentialSource CredentialSource { get; set; }

        [DefaultValue("")]
        public string DatabaseQuery { get; set; }

        [DefaultValue(DatabaseQueryExpectedResultType.DataReport)]
        public DatabaseQueryExpectedResultType DatabaseQueryExpectedResult { get; set; }
        
        [DefaultValue("")]
        public string Domain { get; set; }

        [DefaultValue(false)]
        public bool ExecuteInPreviousWindow { get; set; }

        [DefaultValue(ExecuteMacroScriptMode.Default)]
        public ExecuteMacroScriptMode ExecutionMode { get; set; }

        [DefaultValue(false)]
        public bool ForceRunAsAdministratorIfSupported { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }
        
        /// <summary>
        /// Backing field for ILOCredentials; it is null until the first read and is set back to
        /// null by ResetCachedData.
        /// </summary>
        private CredentialModeInfo iloCredentials;
        public CredentialModeInfo ILOCredentials
        {
            // Because of the lazy creation, this getter never returns null: assigning null through
            // the setter only makes the next read create a new empty instance. Just reading the
            // property, as IsILOCredentialsSpecified and Clone do, also creates the object.
            get
            {
                if (this.iloCredentials == null)
                {
                    this.iloCredentials = new CredentialModeInfo();
                }

                return this.iloCredentials;
            }
            set
            {
                this.iloCredentials = value;
            }
        }

        [DefaultValue(ConnectionDisplayMode.Default)]
        public ConnectionDisplayMode ILODisplayMode { get; set; }

        [DefaultValue(false)]
        public bool ILOIsSupported { get; set; }


        [DefaultValue(false)]
        public bool ILOSuppressScriptErrors { get; set; }

        [DefaultValue(IntelAMTAuthMethodType.Default)]
        public IntelAMTAuthMethodType IntelAMTAuthMethodType { get; set; }

        [DefaultValue("")]
        public string IntelAMTCredentialConnectionGroup { get; set; }

        [DefaultValue("")]
        public string IntelAMTCredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string IntelAMTCredentialDynamicDescription { get; set; }

        [DefaultValue("")]
        public string IntelAMTCredentialDynamicValue { get; set; }

        [DefaultValue(ToolCredentialSource.None)]
        public ToolCredentialSource IntelAMTCredentialSource { get; set; }

        [DefaultValue(ConnectionDisplayMode.Default)]
        public ConnectionDisplayMode IntelAMTDisplayMode { get; set; }

        [DefaultValue(false)]
        public bool IntelAMTIsSupported { get; set; }


        [DefaultValue("")]
        public string IntelAMTKVMCredentialConnectionGroup { get; set; }

        [DefaultValue("")]
        public string IntelAMTKVMCredentialConnectionID { get; set; }

        [DefaultValue("")]
        public string IntelAMTKVMCredentialDynamicDescription { get; set; }

        [DefaultValue("")]
        public string IntelAMTKVMCredentialDynamicValue { get; set; }

        [DefaultValue(ToolCredentialSource.SameAsManagement)]
        public ToolCredentialSource IntelAMTKVMCredentialSource { get; set; }

        [DefaultValue(ConnectionDisplayMode.Default)]
        public ConnectionDisplayMode IntelAMTKVMDisplayMode { get; set; }

        /// <summary>
        /// Plaintext view over IntelAMTKVMSafePassword; XmlIgnore keeps it out of the stored form,
        /// so only the encrypted string is saved.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string IntelAMTKVMPassword
        {
            get
            {
                // An empty stored value returns empty without calling DecryptBasic, so a null or
                // empty safe password reads back as empty.
                if (string.IsNullOrEmpty(this.IntelAMTKVMSafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(this.IntelAMTKVMSafePassword, GetPasswordEncryptionKey());
            }
            set
            {
                // Null and empty are both stored as empty and never encrypted; for example,
                // assigning null and then reading returns empty, not null.
                if (string.IsNullOrEmpty(value))
                {
                    this.IntelAMTKVMSafePassword = string.Empty;
                    return;
                }

                this.IntelAMTKVMSafePassword = Managers.EncryptionManager.EncryptBasic(value, GetPasswordEncryptionKey());
            }
        }

        [DefaultValue(false)]
        public bool IntelAMTKVMPromptForCredentials { get; set; }

        [DefaultValue(false)]
        public bool IntelAMTKVMPromptForPassword { get; set; }

        [DefaultValue(IntelAMTKVMRedirectionType.Default)]
        public IntelAMTKVMRedirectionType IntelAMTKVMRedirectionType { get; set; }

        /// <summary>
        /// Encrypted form written by the IntelAMTKVMPassword setter. Assigning it directly bypasses
        /// encryption, so the value must already be EncryptBasic output made with the same key.
        /// </summary>
        [DefaultValue("")]
        public string IntelAMTKVMSafePassword { get; set; }

        [DefaultValue("")]
        public string IntelAMTKVMUserName { get; set; }

        [DefaultValue(VNCType.Configured)]
        public VNCType IntelAMTKVMVNCType { get; set; }

        /// <summary>
        /// Uses the same encrypt-on-set, decrypt-on-get scheme as IntelAMTKVMPassword, backed by
        /// IntelAMTSafePassword.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string IntelAMTPassword
        {
            get
            {
                if (string.IsNullOrEmpty(this.IntelAMTSafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(this.IntelAMTSafePassword, GetPasswordEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.IntelAMTSafePassword = string.Empty;
                    return;
                }

                this.IntelAMTSafePassword = Managers.EncryptionManager.EncryptBasic(value, GetPasswordEncryptionKey());
            }
        }

        [DefaultValue(false)]
        public bool IntelAMTPromptForCredentials { get; set; }

        [DefaultValue("")]
        public string IntelAMTSafePassword { get; set; }
        
        [DefaultValue("")]
        public string IntelAMTUserName { get; set; }

        [DefaultValue(IntelAMTWebSecurityType.Default)]
        public IntelAMTWebSecurityType IntelAMTWebSecurityType { get; set; }

        /// <summary>
        /// True only for an untouched tool: Default visibility, CommandLine type, no credential
        /// source, no VPN step and none of the five IsSupported flags set. Any single differing
        /// value makes it false; for example, setting ConnectionType to PowerShell fails the second
        /// check. It has only a getter, so XmlSerializer does not write it.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                if (this.Visibility != MacroScriptToolVisibility.Default)
                {
                    return false;
                }

                if (this.ConnectionType != SessionToolConnectionType.CommandLine)
                {
                    return false;
                }

                return this.CredentialSource == ToolCredentialSource.None
                    && !this.OpenVPNBeforeExecutingTool
                    && !this.IntelAMTIsSupported
                    && !this.SpiceworksIsSupported
                    && !this.ILOIsSupported
                    && !this.ControlUpIsSupported
                    && !this.RDCommanderIsSupported;
            }
        }

        [DefaultValue(false)]
        public bool KeepTemplateDomain { get; set; }

        [DefaultValue(false)]
        public bool KeepTemplateHost { get; set; }

        [DefaultValue(false)]
        public bool KeepTemplatePassword { get; set; }

        [DefaultValue(false)]
        public bool KeepTemplateUsername { get; set; }

        [DefaultValue(ConnectionManagementMode.ILO)]
        public ConnectionManagementMode ManagementMode { get; set; }

        [DefaultValue(false)]
        public bool OpenVPNBeforeExecutingTool { get; set; }

        [DefaultValue("")]
        public string OtherParameters { get; set; }

        /// <summary>
        /// Main tool password, stored only as SafePassword under the shared key. Every read
        /// decrypts again; nothing is cached.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Password
        {
            get
            {
                if (string.IsNullOrEmpty(this.SafePassword))
                {
                    return string.Empty;
                }

                return Managers.EncryptionManager.DecryptBasic(this.SafePassword, GetPasswordEncryptionKey());
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    this.SafePassword = string.Empty;
                    return;
                }

                this.SafePassword = Managers.EncryptionManager.EncryptBasic(value, GetPasswordEncryptionKey());
            }
        }

        [DefaultValue("")]
        public string PersonalConnectionID { get; set; }

        /// <summary>
        /// The Prepared* values are XmlIgnore and are never stored; they start empty on each new
        /// instance and hold values that exist only at runtime.
        /// </summary>
        [DefaultValue("")]
        [System.Xml.Serialization.XmlIgnore]
        public string PreparedDomain { get; set; }

        [DefaultValue("")]
        [System.Xml.Serialization.XmlIgnore]
        public string PreparedPassword { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        [DefaultValue("")]
        public string PreparedUserName { get; set; }

        [DefaultValue(false)]
        public bool PromptForConfirmation { get; set; }

        [DefaultValue(false)]
        public bool PromptForCredentials { get; set; }

        [DefaultValue(false)]
        public bool PromptForHost { get; set; }

        [DefaultValue(false)]
        public bool RDCommanderIsSupported { get; set; }

        /// <summary>
        /// Stored counterpart of Password. As with IntelAMTKVMSafePassword, a direct assignment
        /// must already be encrypted.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; }

        /// <summary>
        /// Backing field with the same lazy creation and ResetCachedData handling as
        /// iloCredentials.
        /// </summary>
        private CredentialModeInfo spiceworksCredentials;
        public CredentialModeInfo SpiceworksCredentials
        {
            get
            {
                if (this.spiceworksCredentials == null)
                {
                    this.spiceworksCredentials = new CredentialModeInfo();
                }

                return this.spiceworksCredentials;
            }
            set
            {
                this.spiceworksCredentials = value;
            }
        }

        [DefaultValue(false)]
        public bool SpiceworksIsSupported { get; set; }

        [DefaultValue("")]
        public string TemplateID { get; set; }

        [DefaultValue("")]
        public string TemplateName { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        [DefaultValue(MacroScriptToolVisibility.Default)]
        public MacroScriptToolVisibility Visibility { get; set; }

        [DefaultValue("root\\cimv2")]
        public string WMINamespace { get; set; }

        [DefaultValue("")]
        public string WMIQuery { get; set; }

        /// <summary>
        /// The base credentials are cleared first, then the tool and IntelAMT groups are reset
        /// field by field. Passwords are cleared through their setters, which empties the Safe*
        /// strings. The ILO and Spiceworks objects are cleared in place, and reading them here
        /// creates them if they were null.
        /// </summary>
        public override void ClearCredentials()
        {
            base.ClearCredentials();

            this.CredentialSource = ToolCredentialSource.None;
            this.UserName = string.Empty;
            this.Password = string.Empty;
            this.Domain = string.Empty;
            this.CredentialConnectionID = string.Empty;
            this.CredentialDynamicValue = string.Empty;
            this.CredentialDynamicDescription = string.Empty;
            this.CredentialConnectionGroup = string.Empty;

            this.IntelAMTCredentialSource = ToolCredentialSource.None;
            this.IntelAMTUserName = string.Empty;
            this.IntelAMTPassword = string.Empty;
            this.IntelAMTCredentialConnectionID = string.Empty;
            this.IntelAMTCredentialDynamicValue = string.Empty;
            this.IntelAMTCredentialDynamicDescription = string.Empty;
            this.IntelAMTCredentialConnectionGroup = string.Empty;

            this.SpiceworksCredentials.ClearCredential();
            this.ILOCredentials.ClearCredential();
        }

        /// <summary>
        /// MemberwiseClone copies fields as they stand, so without the next two lines the copy
        /// would share the two CredentialModeInfo objects with this instance. Replacing them with
        /// their own Clone gives the copy independent credential objects. Reading the getters here
        /// also creates those objects on this instance if they were null.
        /// </summary>
        public ToolConnection Clone()
        {
            ToolConnection clone = this.MemberwiseClone() as ToolConnection;
            if (clone == null)
            {
                return null;
            }

            clone.SpiceworksCredentials = this.SpiceworksCredentials.Clone();
            clone.ILOCredentials = this.ILOCredentials.Clone();
            return clone;
        }

        /// <summary>
        /// Builds a new snapshot on each call. The password comes through the IntelAMTPassword
        /// getter, so the result holds plaintext, and CredentialSourceConverter maps the source.
        /// Editing the returned object does not change this connection; write changes back with
        /// SetIntelAMTCredentials.
        /// </summary>
        public CredentialModeInfo GetIntelAMTCredentials()
        {
            return new CredentialModeInfo
            {
                Password = this.IntelAMTPassword,
                UserName = this.IntelAMTUserName,
                CredentialSource = CredentialSourceConverter.ToCredentialSource(this.IntelAMTCredentialSource),
                PromptForCredentials = this.IntelAMTPromptForCredentials,
                CredentialDynamicValue = this.IntelAMTCredentialDynamicValue,
                CredentialConnectionID = this.IntelAMTCredentialConnectionID,
                CredentialDynamicDescription = this.IntelAMTCredentialDynamicDescription,
                CredentialConnectionGroup = this.IntelAMTCredentialConnectionGroup
            };
        }

        /// <summary>
        /// Mirrors GetIntelAMTCredentials for the KVM fields. Its PromptForCredentials comes from
        /// IntelAMTKVMPromptForCredentials; IntelAMTKVMPromptForPassword is not included.
        /// </summary>
        public CredentialModeInfo GetIntelAMTKVMCredentials()
        {
            return new CredentialModeInfo
            {
                UserName = this.IntelAMTKVMUserName,
                Password = this.IntelAMTKVMPassword,
                CredentialSource = CredentialSourceConverter.ToCredentialSource(this.IntelAMTKVMCredentialSource),
                PromptForCredentials = this.IntelAMTKVMPromptForCredentials,
                CredentialDynamicValue = this.IntelAMTKVMCredentialDynamicValue,
                CredentialConnectionID = this.IntelAMTKVMCredentialConnectionID,
                CredentialDynamicDescription = this.IntelAMTKVMCredentialDynamicDescription,
                CredentialConnectionGroup = this.IntelAMTKVMCredentialConnectionGroup
            };
        }

        /// <summary>
        /// A null argument is ignored and leaves every IntelAMT field unchanged. Otherwise all
        /// fields are overwritten, empty values included, and the password goes through the
        /// encrypting setter.
        /// </summary>
        public void SetIntelAMTCredentials(CredentialModeInfo credentials)
        {
            if (credentials == null)
            {
                return;
            }

            this.IntelAMTCredentialSource = CredentialSourceConverter.ToToolCredentialSource(credentials.CredentialSource);
            this.IntelAMTPassword = credentials.Password;
            this.IntelAMTUserName = credentials.UserName;
            this.IntelAMTPromptForCredentials = credentials.PromptForCredentials;
            this.IntelAMTCredentialDynamicValue = credentials.CredentialDynamicValue;
            this.IntelAMTCredentialConnectionID = credentials.CredentialConnectionID;
            this.IntelAMTCredentialDynamicDescription = credentials.CredentialDynamicDescription;
            this.IntelAMTCredentialConnectionGroup = credentials.CredentialConnectionGroup;
        }

        /// <summary>
        /// Same as SetIntelAMTCredentials, but for the KVM fields; null is likewise a no-op.
        /// </summary>
        public void SetIntelAMTKVMCredentials(CredentialModeInfo credentials)
        {
            if (credentials == null)
            {
                return;
            }

            this.IntelAMTKVMCredentialSource = CredentialSourceConverter.ToToolCredentialSource(credentials.CredentialSource);
            this.IntelAMTKVMUserName = credentials.UserName;
            this.IntelAMTKVMPassword = credentials.Password;
            this.IntelAMTKVMPromptForCredentials = credentials.PromptForCredentials;
            this.IntelAMTKVMCredentialDynamicValue = credentials.CredentialDynamicValue;
            this.IntelAMTKVMCredentialConnectionID = credentials.CredentialConnectionID;
            this.IntelAMTKVMCredentialDynamicDescription = credentials.CredentialDynamicDescription;
            this.IntelAMTKVMCredentialConnectionGroup = credentials.CredentialConnectionGroup;
        }

        public bool IsControlUpSpecified()
        {
            return this.ControlUpIsSupported;
        }

        /// <summary>
        /// Needs both the ILO flag and a non-empty credential object, so credentials kept after
        /// ILOIsSupported is turned off count as not specified.
        /// </summary>
        public bool IsILOCredentialsSpecified()
        {
            return this.ILOIsSupported && !this.ILOCredentials.IsEmpty();
        }

        public bool IsRDCommanderSpecified()
        {
            return this.RDCommanderIsSupported;
        }

        public bool IsSpiceworksSpecified()
        {
            return this.SpiceworksIsSupported;
        }

        public bool IsSpiceworksCredentialsSpecified()
        {
            return this.SpiceworksIsSupported && !this.SpiceworksCredentials.IsEmpty();
        }

        /// <summary>
        /// Drops both lazily created credential objects after the base reset. The next read of
        /// ILOCredentials or SpiceworksCredentials returns a fresh empty instance, so any values
        /// they held are lost.
        /// </summary>
        protected internal override void ResetCachedData()
        {
            base.ResetCachedData();

            this.iloCredentials = null;
            this.spiceworksCredentials = null;
        }

        /// <summary>
        /// The credentials are rewritten only when an override exists, the override asks to replace
        /// the tool credential and the caller allows credential overrides. The base override runs
        /// afterwards in every case.
        /// </summary>
        protected internal override void ApplyOverride(Connection connection, BaseConnectionOverride connectionOverride, bool overrideCredentials)
        {
            if (connectionOverride != null && connectionOverride.OverrideToolCredential && overrideCredentials)
            {
                // All eight values are copied as given, so an empty override value clears the
                // current one.
                this.CredentialConnectionID = connectionOverride.ToolCredentialConnectionID;
                this.PersonalConnectionID = connectionOverride.ToolPersonalConnectionID;
                this.CredentialConnectionGroup = connectionOverride.ToolCredentialConnectionGroup;
                this.CredentialDynamicValue = connectionOverride.ToolCredentialDynamicValue;
                this.CredentialDynamicDescription = connectionOverride.ToolCredentialDynamicDescription;
                this.UserName = connectionOverride.ToolUserName;
                this.Domain = connectionOverride.ToolDomain;
                this.Password = connectionOverride.ToolPassword;

                // The source is chosen by priority: personal ID first, then credential repository
                // ID, then user name. For example, an override with an empty personal ID, a
                // repository ID and a user name gives CredentialRepository, because the second
                // test matches before the user name is checked.
                if (!string.IsNullOrEmpty(this.PersonalConnectionID))
                {
                    this.CredentialSource = ToolCredentialSource.Personal;
                }
                else if (!string.IsNullOrEmpty(this.CredentialConnectionID))
                {
                    this.CredentialSource = ToolCredentialSource.CredentialRepository;
                }
                else if (!string.IsNullOrEmpty(this.UserName))
                {
                    this.CredentialSource = ToolCredentialSource.Custom;
                }
                else if (this.CredentialSource == ToolCredentialSource.Personal
                    || this.CredentialSource == ToolCredentialSource.CredentialRepository)
                {
                    // If all three are empty, a source that relied on the cleared fields falls
                    // back to None.
                    this.CredentialSource = ToolCredentialSource.None;
                }
            }

            base.ApplyOverride(connection, connectionOverride, overrideCredentials);
        }

        /// <summary>
        /// One fixed key is shared by all three password properties. A stored Safe* string can be
        /// read back only with the key it was written with, so changing this key makes existing
        /// encrypted passwords unreadable.
        /// </summary>
        private static string GetPasswordEncryptionKey()
        {
            return "<password-in-memory-encryption>";
        }

        /// <summary>
        /// XmlSerializer treats a bool property named after a member plus Specified as the switch
        /// for writing that member. The getter delegates to IsControlUpSpecified and the setter
        /// discards any value, so the result always follows the current flag.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool ControlUpSpecified
        {
            get
            {
                return this.IsControlUpSpecified();
            }
            set
            {
            }
        }

        /// <summary>
        /// Decides whether ILOCredentials is written: only when ILO is supported and the
        /// credentials are non-empty. The empty setter ignores whatever the serializer assigns
        /// while reading.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool ILOCredentialsSpecified
        {
            get
            {
                return this.IsILOCredentialsSpecified();
            }
            set
            {
            }
        }

        /// <summary>
        /// Follows RDCommanderIsSupported through IsRDCommanderSpecified; assignments are
        /// discarded.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool RDCommanderSpecified
        {
            get
            {
                return this.IsRDCommanderSpecified();
            }
            set
            {
            }
        }

        /// <summary>
        /// Follows SpiceworksIsSupported; assignments are discarded.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool SpiceworksSpecified
        {
            get
            {
                return this.IsSpiceworksSpecified();
            }
            set
            {
            }
        }

        /// <summary>
        /// Decides whether SpiceworksCredentials is written, using the same rule as
        /// ILOCredentialsSpecified: the flag must be set and the credentials non-empty.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool SpiceworksCredentialsSpecified
        {
            get
            {
                return this.IsSpiceworksCredentialsSpecified();
            }
            set
            {
            }
        }
    }
}
