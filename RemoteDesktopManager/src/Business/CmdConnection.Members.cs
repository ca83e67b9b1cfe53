using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class CmdConnection
    {
        public ParameterData[] ExtraParametersData { get; set; } = Array.Empty<ParameterData>();

        public CustomParameters CustomParameters { get; set; } = new CustomParameters();

        public bool PromptForParametersOnOpen { get; set; }

        /// <summary>The run-as account of older entries (now kept by the run-as settings); emptied on save.</summary>
        [DefaultValue("")]
        public string RunAsUsername { get; set; } = string.Empty;

        [DefaultValue("")]
        public string RunAsDomain { get; set; } = string.Empty;

        [XmlIgnore]
        public string RunAsPassword
        {
            get => string.IsNullOrEmpty(this.SafeRunAsPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeRunAsPassword, nameof(CmdConnection));
            set => this.SafeRunAsPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(CmdConnection));
        }

        [DefaultValue("")]
        public string SafeRunAsPassword { get; set; } = string.Empty;
    }
}
