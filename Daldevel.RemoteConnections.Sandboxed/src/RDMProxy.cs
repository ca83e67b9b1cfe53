/*
 * Forwards Objective-C messages to managed delegates. Each exported selector passes its arguments
 * to a matching settable callback property. When that property is unset, the method does nothing
 * or returns a fixed fallback: null, false or 0. The two authentication selectors go through
 * ref-parameter overloads so a callback can rewrite the credentials, which are then packed into an
 * NSDictionary under the shared username, password and domain keys. Cursor creation opens a shared
 * memory buffer named after the cursor id before passing its handle on.
 */
using AppKit;
using System;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteConnections
{
	public class RDMProxy : NSObject, IRDMProxy
	{
	#region Properties
		/// <summary>
		/// These static keys are shared by server and gateway authentication, so native code reads
		/// both reply dictionaries with the same key names.
		/// </summary>
		private static readonly NSString usernameKey = new NSString("username");
		private static readonly NSString passwordKey = new NSString("password");
		private static readonly NSString domainKey = new NSString("domain");
	#endregion Properties

	#region IRDMProxy implementation
		public OnAuthentication AuthenticateCallback { get; set; }
		public OnServerClipboard ClipboardUpdatedCallback { get; set; }
		public OnConnectionLost ConnectionLostCallback { get; set; }
		public OnJumpMessageReceived JumpMessageReceivedCallback { get; set; }
		public OnDisconnectionCompleted DisconnectionCompletedCallback { get; set; }
		public OnError ErrorCallback { get; set; }
		public OnAuthentication GatewayAuthenticateCallback { get; set; }
		public OnRegionUpdated RegionUpdatedCallback { get; set; }
		public OnDesktopSizeChanged DesktopSizeChangedCallback { get; set; }
		public OnVerifyCertificate VerifyCertificateCallback { get; set; }
		public OnVerifyX509Certificate VerifyX509CertificateCallback { get; set; }
		public OnNewCursor NewCursorCallback { get; set; }
		public OnFreeCursor FreeCursorCallback { get; set; }
		public OnSetCursor SetCursorCallback { get; set; }
		public OnDefaultCursor DefaultCursorCallback { get; set; }
		public OnClientConnected ClientConnectedCallback { get; set; }

		[Export("onAuthenticationWithUsername:withPassword:withDomain:")]
		public NSDictionary OnAuthentication(string username, string password, string domain)
		{
			// The callback can replace any of the three strings through ref. A false result, or no
			// callback at all, makes the native caller receive null instead of a dictionary.
			if (!OnAuthentication(ref username, ref password, ref domain))
			{
				return null;
			}

			// FromObjectsAndKeys pairs the two arrays by position, so the values must stay in the
			// same order as usernameKey, passwordKey and domainKey.
			return NSDictionary.FromObjectsAndKeys(
				                   new NSObject[] { new NSString(username), new NSString(password), new NSString(domain) },
				                   new NSObject[] { usernameKey, passwordKey, domainKey });
		}

		/// <summary>
		/// This overload returns false when AuthenticateCallback is unset, which the exported
		/// overload turns into a null reply.
		/// </summary>
		public bool OnAuthentication(ref string username, ref string password, ref string domain)
		{
			if (AuthenticateCallback == null)
			{
				return false;
			}

			return AuthenticateCallback(ref username, ref password, ref domain);
		}

		[Export("onConnectionLost")]
		public void OnConnectionLost()
		{
			if (ConnectionLostCallback != null)
			{
				ConnectionLostCallback();
			}
		}

		[Export("onJumpMessageReceivedWithChannelName:withData:")]
		public void OnJumpMessageReceived(string channelName, string data)
		{
			if (JumpMessageReceivedCallback != null)
			{
				JumpMessageReceivedCallback(channelName, data);
			}
		}

		[Export("onDisconnectionCompleted")]
		public void OnDisconnectionCompleted()
		{
			if (DisconnectionCompletedCallback != null)
			{
				DisconnectionCompletedCallback();
			}
		}

		[Export("onErrorWithCode:")]
		public void OnError(int code)
		{
			if (ErrorCallback != null)
			{
				ErrorCallback(code);
			}
		}

		[Export("onGatewayAuthenticationWithUsername:withPassword:withDomain:")]
		public NSDictionary OnGatewayAuthentication(string username, string password, string domain)
		{
			// Same flow as OnAuthentication, but it uses GatewayAuthenticateCallback, so gateway
			// credentials can be supplied separately from server credentials.
			if (!OnGatewayAuthentication(ref username, ref password, ref domain))
			{
				return null;
			}

			return NSDictionary.FromObjectsAndKeys(
				                   new NSObject[] { new NSString(username), new NSString(password), new NSString(domain) },
				                   new NSObject[] { usernameKey, passwordKey, domainKey });
		}

		public bool OnGatewayAuthentication(ref string username, ref string password, ref string domain)
		{
			if (GatewayAuthenticateCallback == null)
			{
				return false;
			}

			return GatewayAuthenticateCallback(ref username, ref password, ref domain);
		}

		[Export("onRegionUpdatedWithX:withY:withWidth:withHeight:")]
		public void OnRegionUpdated(int x, int y, int width, int height)
		{
			if (RegionUpdatedCallback != null)
			{
				RegionUpdatedCallback(x, y, width, height);
			}
		}

		[Export("onDesktopSizeChangedWithWidth:withHeight:")]
		public void OnDesktopSizeChanged(int width, int height)
		{
			if (DesktopSizeChangedCallback != null)
			{
				DesktopSizeChangedCallback(width, height);
			}
		}

		[Export("onServerClipboardWithText:")]
		public void OnServerClipboard(string text)
		{
			if (ClipboardUpdatedCallback != null)
			{
				ClipboardUpdatedCallback(text);
			}
		}

		[Export("onVerifyCertificateWithSubject:withIssuer:withFingerprint:")]
		public bool OnVerifyCertificate(string subject, string issuer, string fingerprint)
		{
			if (VerifyCertificateCallback != null)
			{
				return VerifyCertificateCallback(subject, issuer, fingerprint);
			}

			// With no callback set, the certificate is reported as not accepted.
			return false;
		}

		[Export("onVerifyX509CertificateWithData:withHostname:withPort:withFlags:")]
		public int OnVerifyX509Certificate(string data, string hostname, int port, uint flags)
		{
			if (VerifyX509CertificateCallback != null)
			{
				return VerifyX509CertificateCallback(data, hostname, port, flags);
			}

			// With no callback set, the native caller receives 0.
			return 0;
		}

		[Export("onNewCursorWithId:withData:withX:withY:withW:withH:withHotX:withHotY:")]
		public void OnNewCursor(uint id, long data, int x, int y, int w, int h, int hotX, int hotY)
		{
			if (NewCursorCallback != null)
			{
				// The buffer is named by the decimal cursor id and sized at 4 bytes per pixel. A
				// 32 by 32 cursor gives 32 * 32 * 4 = 4096 bytes.
				IMemoryBuffer buffer = SharedMemoryBuffer.NewInstanceRead(id.ToString(), w * h * 4);

				// The callback receives the shared buffer's handle in place of the native data
				// argument. Position, size and hotspot are cast from int to uint.
				NewCursorCallback(id, buffer.Handle, (uint)x, (uint)y, (uint)w, (uint)h, (uint)hotX, (uint)hotY);
			}
		}

		[Export("onFreeCursorWithId:")]
		public long OnFreeCursor(uint id)
		{
			if (FreeCursorCallback != null)
			{
				// The callback's result is cast to IntPtr and returned to native code as a 64-bit
				// value. A zero pointer and a missing callback both produce 0L.
				IntPtr cursor = (IntPtr)FreeCursorCallback(id);

				if (cursor != IntPtr.Zero)
				{
					return cursor.ToInt64();
				}
			}

			return 0L;
		}

		[Export("onSetCursorWithId:")]
		public void OnSetCursor(uint id)
		{
			if (SetCursorCallback != null)
			{
				SetCursorCallback(id);
			}
		}

		[Export("onDefaultCursor")]
		public void OnDefaultCursor()
		{
			if (DefaultCursorCallback != null)
			{
				DefaultCursorCallback();
			}
		}

		[Export("onClientConnected")]
		public void OnClientConnected()
		{
			if (ClientConnectedCallback != null)
			{
				ClientConnectedCallback();
			}
		}
	#endregion IRDMProxy implementation
	}
}
