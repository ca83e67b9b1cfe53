using System;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The members of the kind its callers use that the class's first part doesn't hold.
    /// </summary>
    public partial class VPNConnection
    {
        [DefaultValue("")]
        public string WaitVPNCustomMessage { get; set; } = string.Empty;

        // The SSH gateway VPN's chain of gateways, in the order the session goes through them.
        public SSHGateway[] SSHGateways { get; set; } = Array.Empty<SSHGateway>();

        /// <summary>What the Tailscale opener adds after "up" (e.g. "--accept-routes").</summary>
        [DefaultValue("")]
        public string TailscaleAdditionalParameter { get; set; } = string.Empty;

        [DefaultValue("")]
        public string WaykBastionID { get; set; } = string.Empty;

        public bool UseOverSecureGateway { get; set; }

        [DefaultValue("")]
        public string MicrosoftVPNServerAddress { get; set; } = string.Empty;

        [DefaultValue("")]
        public string DaldevelGatewayID { get; set; } = string.Empty;

        /// <summary>The gateway token requested for the entry ahead of its opening (not saved).</summary>
        [XmlIgnore]
        public DaldevelGatewayToken GatewayToken { get; set; }

        [DefaultValue("")]
        public string VPNLinkLinuxID { get; set; } = string.Empty;

        public MicrosoftVPNType MicrosoftVPNType { get; set; }

        [DefaultValue("")]
        public string FortiClientIPsecUserName { get; set; } = string.Empty;

        [XmlIgnore]
        public string FortiClientIPsecPassword
        {
            get => string.IsNullOrEmpty(this.SafeFortiClientIPsecPassword) ? string.Empty : Managers.EncryptionManager.DecryptBasic(this.SafeFortiClientIPsecPassword, nameof(VPNConnection));
            set => this.SafeFortiClientIPsecPassword = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, nameof(VPNConnection));
        }

        [DefaultValue("")]
        public string SafeFortiClientIPsecPassword { get; set; } = string.Empty;

        [DefaultValue("")]
        public string JumpPrivateVaultSearchString { get; set; } = string.Empty;

        public JumpType JumpType { get; set; }

        /// <summary>Whether the jump host picker lists only the entries marked as jump hosts.</summary>
        [DefaultValue(true)]
        public bool JumpFilterIsJumpHost { get; set; } = true;

        [DefaultValue("")]
        public string SecureGatewayOpenedConnectionID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string VPNSafePassphrase { get; set; } = string.Empty;

        /// <summary>The passphrase in clear: only the encrypted VPNSafePassphrase is stored.</summary>
        [XmlIgnore]
        public string Passphrase
        {
            get => string.IsNullOrEmpty(VPNSafePassphrase) ? string.Empty : Managers.EncryptionManager.DecryptBasic(VPNSafePassphrase, Hash());
            set => VPNSafePassphrase = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Hash());
        }

        /// <summary>The Microsoft VPN's pre-shared key in clear: only the encrypted MicrosoftVPNSafePresharedKey is stored.</summary>
        [XmlIgnore]
        public string MicrosoftVPNPresharedKey
        {
            get => string.IsNullOrEmpty(MicrosoftVPNSafePresharedKey) ? string.Empty : Managers.EncryptionManager.DecryptBasic(MicrosoftVPNSafePresharedKey, Hash());
            set => MicrosoftVPNSafePresharedKey = string.IsNullOrEmpty(value) ? string.Empty : Managers.EncryptionManager.EncryptBasic(value, Hash());
        }

        [DefaultValue("")]
        public string MicrosoftVPNSafePresharedKey { get; set; } = string.Empty;

        public bool RunRoutesInBatch { get; set; }

        [DefaultValue("")]
        public string TunnelblickConfiguration { get; set; } = string.Empty;

        public bool UseTaskkillToClose { get; set; }

        public bool AutofillPassphrase { get; set; }

        public bool AutofillCredentials { get; set; }

        public AzureResourceInfo AzureResourceInfo { get; set; } = new AzureResourceInfo();

        // The custom PowerShell VPN's scripts (VPNCustomPowerShellOpener): each the entry's own script, or in Linked mode
        // the embedded script of the entry its link ID names; $PARAMETER1$ to $PARAMETER5$ in them take the parameters.
        [DefaultValue("")]
        public string EmbeddedConnectScript { get; set; } = string.Empty;

        [DefaultValue("")]
        public string EmbeddedDisconnectScript { get; set; } = string.Empty;

        // The existing-session VPN's source (VPNExistingAzureBastionOpener): the session ExistingSessionID names, or in
        // NamedAccount mode the private vault entry this search string names.
        public ExistingSessionSourceMode ExistingSessionSourceMode { get; set; }

        [DefaultValue("")]
        public string ExistingSessionUserVaultSearchString { get; set; } = string.Empty;

        public CustomPowerShellVPNMode CustomPowerShellVPNConnectMode { get; set; }

        public CustomPowerShellVPNMode CustomPowerShellVPNDisconnectMode { get; set; }

        [DefaultValue("")]
        public string CustomPowerShellVPNConnectLinkID { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CustomPowerShellVPNDisconnectLinkID { get; set; } = string.Empty;

        public bool RunAsAdministrator { get; set; }

        [DefaultValue("")]
        public string CustomScriptParameter1 { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CustomScriptParameter2 { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CustomScriptParameter3 { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CustomScriptParameter4 { get; set; } = string.Empty;

        [DefaultValue("")]
        public string CustomScriptParameter5 { get; set; } = string.Empty;

        [XmlIgnore]
        public VPNTypeDescriptor VPNTypeDescriptor => Managers.VPNManager.Find(this.Application, this.ApplicationSubType);
    }
}
