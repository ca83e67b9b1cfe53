/*
 * Describes a command-line launch: the executable and its arguments, run-as options, how output is
 * captured, and up to five parameters, each with a data type, label and default value. The
 * password and the parameter defaults are held encrypted in Safe* string properties, which are the
 * ones serialized, while their clear-text accessors are XmlIgnore and encrypt or decrypt on every
 * access with one fixed key. The GetCustom* overrides let a caller inject credentials only for the
 * CommandLine session type.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class CmdConnection : BaseConnection
    {
        [DefaultValue("")]
        public string Arguments { get; set; }

        [DefaultValue("")]
        public string CaptureOutputFilePath { get; set; }

        [DefaultValue(CommandLineCaptureOutputMode.Default)]
        public CommandLineCaptureOutputMode CaptureOutputMode { get; set; }

        [DefaultValue("")]
        public string Domain { get; set; }

        /// <summary>
        /// The DefaultValue here and the constructor both use 250. They must stay equal, or a value
        /// matching the attribute would be omitted from XML and come back as a different value.
        /// </summary>
        [DefaultValue(250)]
        public int EmbeddedWaitTime { get; set; }

        [DefaultValue(CommandLineExecutionMode.Default)]
        public CommandLineExecutionMode ExecutionMode { get; set; }

        [DefaultValue("")]
        public string Host { get; set; }

        /// <summary>
        /// True only when Host and UserName are both null or empty and ProcessName contains the
        /// %REMOTEINFORMATION.FULLPATH% token. ProcessName is read without a null check, so a null
        /// ProcessName makes this getter throw; the constructor sets it to an empty string.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return string.IsNullOrEmpty(Host) && string.IsNullOrEmpty(UserName) &&
                       this.ProcessName.Contains("%REMOTEINFORMATION.FULLPATH%");
            }
        }

        [DefaultValue(CmdParamDataType.Unused)]
        public CmdParamDataType Parameter1DataType { get; set; }

        /// <summary>
        /// Reads and writes SafeParam1Default. A null or empty value is stored as an empty string
        /// and read back as an empty string without decrypting; any other value is encrypted with
        /// GetKey.
        /// </summary>
        [XmlIgnore]
        public string Parameter1DefaultValue
        {
            get
            {
                return string.IsNullOrEmpty(SafeParam1Default) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeParam1Default, GetKey());
            }
            set
            {
                SafeParam1Default = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetKey());
            }
        }

        [DefaultValue("Parameter #1")]
        public string Parameter1Label { get; set; }

        [DefaultValue(CmdParamDataType.Unused)]
        public CmdParamDataType Parameter2DataType { get; set; }

        /// <summary>
        /// Follows the same pattern as Parameter1DefaultValue, backed by SafeParam2Default;
        /// parameters 3 to 5 repeat it with their own Safe* property.
        /// </summary>
        [XmlIgnore]
        public string Parameter2DefaultValue
        {
            get
            {
                return string.IsNullOrEmpty(SafeParam2Default) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeParam2Default, GetKey());
            }
            set
            {
                SafeParam2Default = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetKey());
            }
        }

        [DefaultValue("Parameter #2")]
        public string Parameter2Label { get; set; }
        
        [DefaultValue(CmdParamDataType.Unused)]
        public CmdParamDataType Parameter3DataType { get; set; }

        [XmlIgnore]
        public string Parameter3DefaultValue
        {
            get
            {
                return string.IsNullOrEmpty(SafeParam3Default) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeParam3Default, GetKey());
            }
            set
            {
                SafeParam3Default = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetKey());
            }
        }

        [DefaultValue("Parameter #3")]
        public string Parameter3Label { get; set; }

        [DefaultValue(CmdParamDataType.Unused)]
        public CmdParamDataType Parameter4DataType { get; set; }

        [XmlIgnore]
        public string Parameter4DefaultValue
        {
            get
            {
                return string.IsNullOrEmpty(SafeParam4Default) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeParam4Default, GetKey());
            }
            set
            {
                SafeParam4Default = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetKey());
            }
        }

        [DefaultValue("Parameter #4")]
        public string Parameter4Label { get; set; }

        [DefaultValue(CmdParamDataType.Unused)]
        public CmdParamDataType Parameter5DataType { get; set; }

        [XmlIgnore]
        public string Parameter5DefaultValue
        {
            get
            {
                return string.IsNullOrEmpty(SafeParam5Default) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafeParam5Default, GetKey());
            }
            set
            {
                SafeParam5Default = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetKey());
            }
        }

        [DefaultValue("Parameter #5")]
        public string Parameter5Label { get; set; }

        /// <summary>
        /// Backed by SafePassword using the same encryption and empty-string rule as the parameter
        /// defaults. Setting it to null leaves an empty SafePassword, not null.
        /// </summary>
        [XmlIgnore]
        public string Password
        {
            get
            {
                return string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, GetKey());
            }
            set
            {
                SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, GetKey());
            }
        }

        [DefaultValue(0)]
        public int Port { get; set; }

        [DefaultValue("")]
        public string ProcessName { get; set; }
        
        [DefaultValue(false)]
        public bool Run64BitsMode { get; set; }

        [DefaultValue(false)]
        public bool RunAsAdministrator { get; set; }

        [DefaultValue(false)]
        public bool RunAsDifferentUser { get; set; }
        
        [DefaultValue(false)]
        public bool RunAsNetOnly { get; set; }

        /// <summary>
        /// Holds the encrypted form that XmlSerializer writes. Assigning it directly bypasses
        /// encryption, so the text must already have been produced with the same key, or the
        /// getter's decryption will not restore the original.
        /// </summary>
        [DefaultValue("")]
        public string SafeParam1Default { get; set; }

        [DefaultValue("")]
        public string SafeParam2Default { get; set; }

        [DefaultValue("")]
        public string SafeParam3Default { get; set; }

        [DefaultValue("")]
        public string SafeParam4Default { get; set; }

        [DefaultValue("")]
        public string SafeParam5Default { get; set; }

        /// <summary>
        /// Holds the encrypted password that gets persisted. The constructor fills it through the
        /// Password setter, so it starts as an empty string.
        /// </summary>
        [DefaultValue("")]
        public string SafePassword { get; set; }

        [DefaultValue(true)]
        public bool UseDefaultWorkingDirectory { get; set; }

        [DefaultValue("")]
        public string UserName { get; set; }

        [DefaultValue(true)]
        public bool UseShellExecute { get; set; }

        /// <summary>
        /// Assigns the same values as the DefaultValue attributes, so omitted XML elements
        /// deserialize consistently. The setters used for the password and parameter defaults also
        /// leave every Safe* property as an empty string rather than null.
        /// </summary>
        public CmdConnection()
        {
            this.ProcessName = string.Empty;
            this.Arguments = string.Empty;
            this.Host = string.Empty;
            this.Port = 0;
            this.UserName = string.Empty;
            this.Domain = string.Empty;
            this.Password = string.Empty;
            this.UseShellExecute = true;
            this.UseDefaultWorkingDirectory = true;
            this.EmbeddedWaitTime = 250;

            this.Parameter1DataType = CmdParamDataType.Unused;
            this.Parameter2DataType = CmdParamDataType.Unused;
            this.Parameter3DataType = CmdParamDataType.Unused;
            this.Parameter4DataType = CmdParamDataType.Unused;
            this.Parameter5DataType = CmdParamDataType.Unused;

            // An empty value skips encryption, so each SafeParamNDefault becomes an empty string
            // here.
            this.Parameter1DefaultValue = string.Empty;
            this.Parameter2DefaultValue = string.Empty;
            this.Parameter3DefaultValue = string.Empty;
            this.Parameter4DefaultValue = string.Empty;
            this.Parameter5DefaultValue = string.Empty;

            this.Parameter1Label = "Parameter #1";
            this.Parameter2Label = "Parameter #2";
            this.Parameter3Label = "Parameter #3";
            this.Parameter4Label = "Parameter #4";
            this.Parameter5Label = "Parameter #5";

            this.ExecutionMode = CommandLineExecutionMode.Default;
            this.CaptureOutputMode = CommandLineCaptureOutputMode.Default;
        }

        #region Overrides
        
        /// <summary>
        /// Unlike the Citrix version, this clears only UserName and Domain here; the password is
        /// cleared by ClearOnlyPasswordCredentials.
        /// </summary>
        public override void ClearUserCredentials()
        {
            base.ClearUserCredentials();
            this.UserName = string.Empty;
            this.Domain = string.Empty;
        }

        public override void ClearOnlyPasswordCredentials()
        {
            base.ClearOnlyPasswordCredentials();
            this.Password = string.Empty;
        }

        /// <summary>
        /// This is a shallow copy, so string and enum properties are simply shared or copied, and
        /// the encrypted Safe* values are carried over unchanged.
        /// </summary>
        public CmdConnection Clone()
        {
            CmdConnection connection = MemberwiseClone() as CmdConnection;

            return connection;
        }

        /// <summary>
        /// Accepts only the CommandLine session type and a non-null domain. An empty string still
        /// succeeds and overwrites Domain.
        /// </summary>
        protected internal override bool GetCustomDomain(Connection serverConnection, ConnectionType connectionType, string serverConnectionGroupForSession, string domain)
        {
            if (connectionType != ConnectionType.CommandLine || domain == null)
                return false;
            
            this.Domain = domain;
            return true;
        }

        /// <summary>
        /// Uses the same checks as GetCustomDomain, and stores the value encrypted through the
        /// Password setter.
        /// </summary>
        protected internal override bool GetCustomDomainPassword(Connection serverConnection, ConnectionType connectionType, string serverConnectionGroupForSession, string password)
        {
            if (connectionType != ConnectionType.CommandLine || password == null)
                return false;
            
            this.Password = password;
            return true;
        }

        /// <summary>
        /// Uses the same checks as GetCustomDomain; on success UserName is replaced and true is
        /// returned.
        /// </summary>
        protected internal override bool GetCustomDomainUserName(Connection serverConnection, ConnectionType connectionType, string serverConnectionGroupForSession, string userName)
        {
            if (connectionType != ConnectionType.CommandLine || userName == null)
                return false;

            this.UserName = userName;
            return true;
        }

        #endregion

        /// <summary>
        /// Supplies the single key used for the password and all five parameter defaults, so
        /// changing it would make existing Safe* values unreadable.
        /// </summary>
        private static string GetKey()
        {
            return "#1ta!ro";
        }
    }
}
