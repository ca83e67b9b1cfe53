namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The RDP entry's override: the external window's placement (centered, spanned, on all monitors), the remote
    /// sound and the local resources (serial ports, location, clipboard, smart cards), each group with its Override
    /// flag, and the gateway credentials, which the RDP override page edits as a CredentialOverrideData.
    /// </summary>
    public partial class BaseConnectionOverride
    {
        public bool ExternalRDPCentered { get; set; }

        public bool Span { get; set; }

        public bool MultiMonitors { get; set; }

        public bool OverrideRemoteSound { get; set; }

        public Daldevel.Hub.Interoperability.Common.SoundHook RemoteComputerSound { get; set; }

        public bool OverridePorts { get; set; }

        public bool UsesPorts { get; set; }

        public bool OverrideLocation { get; set; }

        public bool UsesLocation { get; set; }

        public bool OverrideClipboard { get; set; }

        public bool UsesClipboard { get; set; }

        public bool OverrideSmartCards { get; set; }

        public bool UsesSmartCards { get; set; }

        public void LoadGatewayCredentialInControls(CredentialOverrideData data)
        {
            data.OverrideCredential = this.OverrideGateway;
            data.CredentialConnectionID = this.GatewayCredentialConnectionID ?? string.Empty;
            data.CredentialConnectionGroup = this.GatewayCredentialConnectionGroup ?? string.Empty;
            data.CredentialDynamicDescription = this.GatewayCredentialDynamicDescription ?? string.Empty;
            data.CredentialDynamicValue = this.GatewayCredentialDynamicValue ?? string.Empty;
            data.PersonalCredentialConnectionID = this.GatewayPersonalConnectionID ?? string.Empty;
            data.UserName = this.GatewayUserName ?? string.Empty;
            data.Domain = this.GatewayDomain ?? string.Empty;
            data.Password = this.GatewayPassword;
        }

        public void SaveGatewayCredentialFromControls(CredentialOverrideData data)
        {
            this.OverrideGateway = data.OverrideCredential;
            this.GatewayCredentialConnectionID = data.CredentialConnectionID;
            this.GatewayCredentialConnectionGroup = data.CredentialConnectionGroup;
            this.GatewayCredentialDynamicDescription = data.CredentialDynamicDescription;
            this.GatewayCredentialDynamicValue = data.CredentialDynamicValue;
            this.GatewayPersonalConnectionID = data.PersonalCredentialConnectionID;
            this.GatewayUserName = data.UserName;
            this.GatewayDomain = data.Domain;
            this.GatewayPassword = data.Password;
        }
    }
}
