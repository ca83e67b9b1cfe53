/*
 * Adapts IRDMProxy onto ModernRDMClientWrapper and forwards each callback with its arguments
 * unchanged. Every wrapper call reports failure through an out exception rather than throwing.
 * Each method here checks that exception and throws RdpIpcException around it, so failures reach
 * whoever invoked the callback as exceptions. The ref-based authentication overloads build on the
 * dictionary-returning ones and copy any returned username, password or domain back into the
 * caller's variables.
 */
using Daldevel.FreeRDP.Wrapper;
using Foundation;

namespace Daldevel.RemoteConnections
{
	public class RDMProxyImplementation : IRDMProxy
	{
		/// <summary>
		/// Created once in the constructor from the given protocol and used for every forwarded
		/// call of this instance.
		/// </summary>
		private readonly ModernRDMClientWrapper rdmClientWrapper;
		/// <summary>
		/// Static keys shared by all instances, used to read the credential dictionary returned by
		/// the authentication calls.
		/// </summary>
		private static readonly NSString usernameKey = new NSString("username");
		private static readonly NSString passwordKey = new NSString("password");
		private static readonly NSString domainKey = new NSString("domain");

		public RDMProxyImplementation(ModernRDMProtocol rdmProtocol)
		{
			rdmClientWrapper = new ModernRDMClientWrapper(rdmProtocol);
		}

		public NSDictionary OnAuthentication(string username, string password, string domain)
		{
			// A non-null exception means the wrapper call failed; any returned dictionary is
			// dropped and the failure is rethrown wrapped.
			var nsDict = rdmClientWrapper.OnAuthentication(username, password, domain, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
			return nsDict;
		}

		/// <summary>
		/// Calls the dictionary overload first, so if it throws RdpIpcException, all three ref
		/// arguments stay untouched. A null dictionary means no credentials: the method returns
		/// false and keeps the inputs. Otherwise only the keys present overwrite their argument.
		/// For example, a dictionary holding just "password" replaces the password, keeps username
		/// and domain as passed, and still returns true.
		/// </summary>
		public bool OnAuthentication(ref string username, ref string password, ref string domain)
		{
			NSDictionary credentials = OnAuthentication(username, password, domain);

			if (credentials == null)
				return false;

			if (credentials.ContainsKey(usernameKey))
			{
				username = credentials.ValueForKey(usernameKey).ToString();
			}

			if (credentials.ContainsKey(passwordKey))
			{
				password = credentials.ValueForKey(passwordKey).ToString();
			}

			if (credentials.ContainsKey(domainKey))
			{
				domain = credentials.ValueForKey(domainKey).ToString();
			}

			return true;
		}

		/// <summary>
		/// Same pattern as OnAuthentication, routed to the wrapper's gateway call.
		/// </summary>
		public NSDictionary OnGatewayAuthentication(string username, string password, string domain)
		{
			var nsDict = rdmClientWrapper.OnGatewayAuthentication(username, password, domain, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
			return nsDict;
		}

		/// <summary>
		/// Mirrors the ref overload of OnAuthentication for gateway credentials, with the same null
		/// and missing-key rules.
		/// </summary>
		public bool OnGatewayAuthentication(ref string username, ref string password, ref string domain)
		{
			NSDictionary credentials = OnGatewayAuthentication(username, password, domain);

			if (credentials == null)
				return false;

			if (credentials.ContainsKey(usernameKey))
			{
				username = credentials.ValueForKey(usernameKey).ToString();
			}

			if (credentials.ContainsKey(passwordKey))
			{
				password = credentials.ValueForKey(passwordKey).ToString();
			}

			if (credentials.ContainsKey(domainKey))
			{
				domain = credentials.ValueForKey(domainKey).ToString();
			}

			return true;
		}

		public void OnConnectionLost()
		{
			rdmClientWrapper.OnConnectionLost(out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		public void OnDisconnectionCompleted()
		{
			rdmClientWrapper.OnDisconnectionCompleted(out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		public void OnJumpMessageReceived(string channelName, string data)
		{
			rdmClientWrapper.OnJumpMessageReceived(channelName, data, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		public void OnError(int code)
		{
			rdmClientWrapper.OnError(code, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		public void OnRegionUpdated(int x, int y, int width, int height)
		{
			rdmClientWrapper.OnRegionUpdated(x, y, width, height, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		public void OnDesktopSizeChanged(int width, int height)
		{
			rdmClientWrapper.OnDesktopSizeChanged(width, height, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		public void OnServerClipboard(string text)
		{
			rdmClientWrapper.OnServerClipboard(text, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		/// <summary>
		/// The wrapper's answer is returned only when no exception was reported.
		/// </summary>
		public bool OnVerifyCertificate(string subject, string issuer, string fingerprint)
		{
			var ret = rdmClientWrapper.OnVerifyCertificate(subject, issuer, fingerprint, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
			return ret;
		}

		public int OnVerifyX509Certificate(string data, string hostname, int port, uint flags)
		{
			var ret = rdmClientWrapper.OnVerifyX509Certificate(data, hostname, port, flags, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
			return ret;
		}

		/// <summary>
		/// The cursor data value is passed through as a long, unchanged.
		/// </summary>
		public void OnNewCursor(uint id, long data, int x, int y, int w, int h, int hotX, int hotY)
		{
			rdmClientWrapper.OnNewCursor(id, data, x, y, w, h, hotX, hotY, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		/// <summary>
		/// Returns the wrapper's long result for the freed cursor id.
		/// </summary>
		public long OnFreeCursor(uint id)
		{
			var ret = rdmClientWrapper.OnFreeCursor(id, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
			return ret;
		}

		public void OnSetCursor(uint id)
		{
			rdmClientWrapper.OnSetCursor(id, out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		public void OnDefaultCursor()
		{
			rdmClientWrapper.OnDefaultCursor(out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}

		public void OnClientConnected()
		{
			rdmClientWrapper.OnClientConnected(out var exception);
			if (exception != null)
			{
				throw new RdpIpcException(exception);
			}
		}
	}
}
