/*
 * Host modes numbered 0 to 10; CustomUrl (10) is a separate member from Custom (1).
 */
namespace Daldevel.RemoteDesktopManager
{
	public enum PassPortalHostMode
	{
		Default,
		Custom,
		Public,
		Private,
		Endpoint,
		Url,
		Standard,
		Server,
		Cloud,
		AzureGateway,
		CustomUrl,
	}
}
