/*
 * Names where a credential is used or resolved, as one enum whose values follow its order from
 * Session = 0.
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum CredentialRepositoryDestination
    {
        Session,

		VPN,

		RemoteDesktopGateway,

        DataEntry,

		LogMeIn,

		Domain,

		Proxy,

		Tools,

		DataEntrySendKey,

		Terminal,
        /// <summary>
        /// No member has an explicit value, so each one continues the count: Terminal is 9, Default
        /// is 10 and None is 11. Inserting or reordering any member shifts the value of every
        /// member after it.
        /// </summary>
        Default,
        None,
        PasswordExtende,
        Client,
        Local,
        Owning,
        ConnectionCredential,
        Gateway,
        GatewayCredential,
        VPNCredential,
        ToolEntryPersonalCredential,
        DataEntryPersonalCredential,
        Self,
        OTP,
        Undefined,
        Connection,
        Credential,
        DaldevelGateway,
        Recording,
        SendKey,
        CredentialEntry,
        RDPGateway,
        DataEntryAuthentication,
        DataEntryCustomData,
        ProxySSH,
        Vault,
        FixedValue,
        ZeroTrust,
        IGEL,
        Telnet,
        AzureBastion,
        EMEA,
        Cache,
        TerminalProxy,
        All,
        Macros,
        Zone07F2L5AssignedToSendKeyText,
        ConnectionOnly,
        CredentialConnection,
        ConnectionAndCache,
        OpenConnectionParametersOverride,
        This,
        Memory,
	}
}
