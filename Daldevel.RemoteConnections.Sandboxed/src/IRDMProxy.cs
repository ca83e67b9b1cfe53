/*
 * Declares callbacks for authentication, connection lifecycle, errors, screen and clipboard
 * updates, certificate checks and cursor changes. Each authentication call comes in two forms: one
 * returns credentials as an NSDictionary, the other rewrites its ref arguments and returns a bool.
 */
using Foundation;

namespace Daldevel.RemoteConnections
{
	public interface IRDMProxy
	{
		NSDictionary OnAuthentication(string username, string password, string domain);
		bool OnAuthentication(ref string username, ref string password, ref string domain);

		NSDictionary OnGatewayAuthentication(string username, string password, string domain);
		bool OnGatewayAuthentication(ref string username, ref string password, ref string domain);

		void OnConnectionLost();
		void OnDisconnectionCompleted();
		void OnJumpMessageReceived(string channelName, string data);
		void OnError(int code);

		void OnRegionUpdated(int x, int y, int width, int height);
		void OnDesktopSizeChanged(int width, int height);
		void OnServerClipboard(string text);

		bool OnVerifyCertificate(string subject, string issuer, string fingerprint);
		int OnVerifyX509Certificate(string data, string hostname, int port, uint flags);

		/// <summary>
		/// Cursor data travels as a long here, where the session's OnNewCursor delegate uses
		/// IntPtr, so pointers cross this interface as plain integers.
		/// </summary>
		void OnNewCursor(uint id, long data, int x, int y, int w, int h, int hotX, int hotY);
		long OnFreeCursor(uint id);
		void OnSetCursor(uint id);
		void OnDefaultCursor();
		void OnClientConnected();
	}
}
