using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class PowerShellConnection
    {
        [DefaultValue("")]
        public string ExecutionArguments { get; set; } = string.Empty;

        public bool HideWindow { get; set; }

        public bool Interactive { get; set; }

        public bool Mta { get; set; }

        [DefaultValue("")]
        public string RunAsUsername { get; set; } = string.Empty;

        [DefaultValue("")]
        public string RunAsDomain { get; set; } = string.Empty;

        [XmlIgnore]
        public string RunAsPassword
        {
            get => string.IsNullOrEmpty(this.SafeRunAsPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeRunAsPassword, nameof(PowerShellConnection));
            set => this.SafeRunAsPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(PowerShellConnection));
        }

        [DefaultValue("")]
        public string SafeRunAsPassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string WindowsTerminalConnectionID { get; set; } = string.Empty;

        public CustomParameters CustomParameters { get; set; } = new CustomParameters();

        [DefaultValue("")]
        public string PreConnectionBlob { get; set; } = string.Empty;
    }
}
