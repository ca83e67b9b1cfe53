/*
 * Read-write boolean switches for certificate handling, credential input, gateway transport choice
 * and drive redirection; each is an independent flag.
 */
namespace Daldevel.RemoteDesktopManager
{
	public interface IFreeRDPClientSettings
	{
		bool ExternalCertificateManagement { get; set; }

		bool CredentialsFromStdin { get; set; }

		bool GatewayEnabled { get; set; }

		bool GatewayHttpTransport { get; set; }

		bool GatewayRPCTransport { get; set; }

		bool GatewayBypassLocal { get; set; }

		bool RedirectHomeDrive { get; set; }

		bool RedirectAllDrives { get; set; }

		bool RestrictedAdminMode { get; set; }
	}
}
