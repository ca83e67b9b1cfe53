/*
 * Holds the settings for launching a PowerShell session: a file, command or embedded script,
 * remote host and port, credentials, console switches and an execution policy. The embedded script
 * is stored GZip-compressed in a byte array and the password encrypted in SafePassword, and the
 * plain-text views of both are kept out of XML. A parent PowerShell connection can push arguments,
 * a user name or a password in through the OnUpdate overrides. Each override returns whether it
 * applied the value.
 */
using System;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class PowerShellConnection : BaseConnection
    {
        [System.ComponentModel.DefaultValue("")]
        public string Arguments { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Command { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string ConfigurationName { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool Debug { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Domain { get; set; }

        /// <summary>
        /// Represents the script the user enters in the dialog eg : Mode = Embedded Script
        /// </summary>
        [XmlIgnore]
        public string EmbeddedScript
        {
            // Decompresses the stored bytes on every read; the class keeps no plain-text copy of
            // the script between reads.
            get
            {
                return CompressionUtils.DecompressAsString(EmbeddedScriptCompressed, CompressionUtilsMode.DotNetGZipStream);
            }
            // The compressed flag from CompressString is ignored. Assigning a new array replaces
            // the reference, so a clone made earlier keeps its own script.
            set
            {
                bool bCompressed;
                EmbeddedScriptCompressed = CompressionUtils.CompressString(value, 0, CompressionUtilsMode.DotNetGZipStream, out bCompressed);
            }
        }

        /// <summary>
        /// This array, not EmbeddedScript, is what reaches the XML, and only when
        /// EmbeddedScriptCompressedSpecified returns true.
        /// </summary>
        public byte[] EmbeddedScriptCompressed { get; set; }

        [System.ComponentModel.DefaultValue(PowerShellExecutionMode.Default)]
        public PowerShellExecutionMode ExecutionMode { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string ExecutionPolicy { get; set; }

        [XmlIgnore]
        public PowerShellExecutionPolicy ExecutionPolicyValue
        {
            get
            {
                // Parses ExecutionPolicy case-insensitively. A null or unknown name makes
                // Enum.Parse throw, and the catch returns Default. A numeric string such as "99",
                // if no member has that value, parses but fails IsDefined and also gives Default.
                // The return parses the text a second time, yielding the same value as psPCResult.
                try
                {
                    var psPCResult = (PowerShellExecutionPolicy)Enum.Parse(typeof(PowerShellExecutionPolicy), ExecutionPolicy, true);
                    if (Enum.IsDefined(typeof(PowerShellExecutionPolicy), psPCResult))
                    {
                        return (PowerShellExecutionPolicy)Enum.Parse(typeof(PowerShellExecutionPolicy), ExecutionPolicy, true);
                    }
                    else
                    {
                        return PowerShellExecutionPolicy.Default;
                    }
                }
                catch
                {
                    return PowerShellExecutionPolicy.Default;
                }
            }
        }

        [System.ComponentModel.DefaultValue("")]
        public string FileName { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Host { get; set; }

        [System.ComponentModel.DefaultValue(PowerShellInputFormat.Text)]
        public PowerShellInputFormat InputFormat { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool IsEmbeddedScript { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool LoadRDMCmdLet { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public bool NoExit { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool NoLogo { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool NonInteractive { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool NoProfile { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string Other { get; set; }

        [System.ComponentModel.DefaultValue(PowerShellInputFormat.Text)]
        public PowerShellInputFormat OutputFormat { get; set; }

        [XmlIgnore]
        public string Password
        {
            get
            {
                return string.IsNullOrEmpty(SafePassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(SafePassword, Key);
            }
            set
            {
                SafePassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Key);
            }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int Port { get; set; }

        [System.ComponentModel.DefaultValue(PowerShellMode.Default)]
        public PowerShellMode PowerShellMode { get; set; }

        [System.ComponentModel.DefaultValue(PowerShellRemoteConsoleConnectionMode.ComputerName)]
        public PowerShellRemoteConsoleConnectionMode RemoteConsoleConnectionMode { get; set; }



        /// <summary>
        /// Excluded from XML, so its value lasts only as long as this object; the constructor
        /// starts it empty.
        /// </summary>
        [XmlIgnore]
        public string RemoteHost { get; set; }

        [System.ComponentModel.DefaultValue(true)]
        public bool ResizeWindow { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool Run64BitsMode { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool RunAsAdministrator { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool RunAsDifferentUser { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string SafePassword { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool Sta { get; set; }

        [System.ComponentModel.DefaultValue("")]
        public string UserName { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool UseSessionCredentials { get; set; }

        [System.ComponentModel.DefaultValue(false)]
        public bool UseSSL { get; set; }
        
        [System.ComponentModel.DefaultValue(PowerShellVersion.Default)]
        public PowerShellVersion Version { get; set; }

        /// <summary>
        /// Represents the default folder to launch this connection eg : Mode = Embedded Script
        /// </summary>
        [System.ComponentModel.DefaultValue("")]
        public string WorkingDirectory { get; set; }

        /// <summary>
        /// Follows XmlSerializer's XxxSpecified convention: a false result leaves
        /// EmbeddedScriptCompressed out of the XML. The empty setter lets deserialization assign to
        /// it without effect, because the answer is always recomputed from the array.
        /// </summary>
        [XmlIgnore]
        public bool EmbeddedScriptCompressedSpecified
        {
            get
            {
                return HasEmbeddedScript();
            }
            set
            {
            }
        }

        /// <summary>
        /// Password runs its setter, which stores an empty SafePassword without encrypting, and
        /// EmbeddedScript runs the compressor on an empty string. NoExit and ResizeWindow start
        /// true to match their DefaultValue(true) attributes. This matters because XmlSerializer
        /// omits values equal to the attribute, and a missing element keeps the constructor's
        /// value.
        /// </summary>
        public PowerShellConnection()
        {
            Host = string.Empty;
            UserName = string.Empty;
            Domain = string.Empty;
            Password = string.Empty;
            FileName = string.Empty;
            Command = string.Empty;
            Arguments = string.Empty;            

            EmbeddedScript = string.Empty;
            WorkingDirectory = string.Empty;
            NoExit = true;

            RemoteHost = string.Empty;

            ResizeWindow = true;

            Other = string.Empty;
        }
        /// <summary>
        /// MemberwiseClone lets the copy share the EmbeddedScriptCompressed array. Assigning
        /// EmbeddedScript on either object replaces only its own reference, but changing the bytes
        /// in place would show in both.
        /// </summary>
        public PowerShellConnection Clone()
        {
            var ret = MemberwiseClone() as PowerShellConnection;
            return ret;
        }

        /// <summary>
        /// Checks the compressed array only, so it needs no decompression;
        /// EmbeddedScriptCompressedSpecified depends on it.
        /// </summary>
        public bool HasEmbeddedScript()
        {
            return !ArrayUtils.IsNullOrEmpty(EmbeddedScriptCompressed);
        }

        /// <summary>
        /// Key for SafePassword's encryption; changing it would stop stored passwords from
        /// decrypting to their original text.
        /// </summary>
        private static string Key
        {
            get { return "6C6E49FA-8982-4501-B7E4-7977AF2D9331"; }
        }

        /// <summary>
        /// This applies only to a shell script parent. The argument value is written into Arguments,
        /// and null is ignored with a false result.
        /// </summary>
        protected internal override bool OnUpdateArgument(Connection parent, ConnectionType parentType, string name, string value)
        {
            if (parentType != ConnectionType.PowerShell)
                return false;

            if (value == null)
                return false;

            Arguments = value;
            return true;
        }

        /// <summary>
        /// Applies only for a parent of type ConnectionType.PowerShell and a non-null value, which
        /// is stored encrypted through the Password setter; otherwise returns false.
        /// </summary>
        protected internal override bool OnUpdatePassword(Connection parent, ConnectionType parentType, string name, string value)
        {
            if (parentType != ConnectionType.PowerShell)
                return false;

            if (value == null)
                return false;

            Password = value;
            return true;
        }

        /// <summary>
        /// Same gating as OnUpdatePassword; an empty user name is accepted and clears UserName.
        /// </summary>
        protected internal override bool OnUpdateUserName(Connection parent, ConnectionType parentType, string name, string value)
        {
            if (parentType != ConnectionType.PowerShell)
                return false;

            if (value == null)
                return false;

            UserName = value;
            return true;
        }
    }
}
