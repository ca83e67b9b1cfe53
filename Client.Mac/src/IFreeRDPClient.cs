/*
 * Contract for a client that raises connection, certificate-validation and authentication events
 * and exposes its settings read-only.
 */
namespace Daldevel.RemoteDesktopManager
{
	public interface IFreeRDPClient
	{
		event OnConnectedEventHandler OnConnected;
		event OnCertificateValidateEventHandler OnCertificateValidate;
		event OnAuthenticateEventHandler OnAuthenticate;

		IFreeRDPClientSettings FreeRDPSettings
		{
			get;
		}
	}
}
