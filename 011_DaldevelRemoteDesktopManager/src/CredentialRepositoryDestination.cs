namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The values are implicit, so appending is the only change that keeps existing values stable.
	/// </summary>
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
	}
}
