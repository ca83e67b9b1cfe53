using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;

namespace Daldevel.FreeRDP.Wrapper
{
	/// <summary>
	/// The binding of the native ModernRDMClientWrapper class: the helper process's side of the link
	/// back to the client. It wraps the client's ModernRDMProtocol proxy and sends it each session
	/// callback; the selectors are ModernRDMProtocol's with the returnException: argument that
	/// ModernFreeRDPClientWrapper's follow. A native failure comes back through the out exception,
	/// which is null on success.
	/// </summary>
	[Register ("ModernRDMClientWrapper", true)]
	public class ModernRDMClientWrapper : NSObject
	{
		static readonly IntPtr class_ptr = Class.GetHandle ("ModernRDMClientWrapper");
		static readonly IntPtr selInitWithClient_Handle = Selector.GetHandle ("initWithClient:");
		static readonly IntPtr selOnAuthentication_Handle = Selector.GetHandle ("onAuthenticationWithUsername:withPassword:withDomain:returnException:");
		static readonly IntPtr selOnGatewayAuthentication_Handle = Selector.GetHandle ("onGatewayAuthenticationWithUsername:withPassword:withDomain:returnException:");
		static readonly IntPtr selOnConnectionLost_Handle = Selector.GetHandle ("onConnectionLostReturnException:");
		static readonly IntPtr selOnDisconnectionCompleted_Handle = Selector.GetHandle ("onDisconnectionCompletedReturnException:");
		static readonly IntPtr selOnJumpMessageReceived_Handle = Selector.GetHandle ("onJumpMessageReceivedWithChannelName:withData:returnException:");
		static readonly IntPtr selOnError_Handle = Selector.GetHandle ("onErrorWithCode:returnException:");
		static readonly IntPtr selOnRegionUpdated_Handle = Selector.GetHandle ("onRegionUpdatedWithX:withY:withWidth:withHeight:returnException:");
		static readonly IntPtr selOnDesktopSizeChanged_Handle = Selector.GetHandle ("onDesktopSizeChangedWithWidth:withHeight:returnException:");
		static readonly IntPtr selOnServerClipboard_Handle = Selector.GetHandle ("onServerClipboardWithText:returnException:");
		static readonly IntPtr selOnVerifyCertificate_Handle = Selector.GetHandle ("onVerifyCertificateWithSubject:withIssuer:withFingerprint:returnException:");
		static readonly IntPtr selOnVerifyX509Certificate_Handle = Selector.GetHandle ("onVerifyX509CertificateWithData:withHostname:withPort:withFlags:returnException:");
		static readonly IntPtr selOnNewCursor_Handle = Selector.GetHandle ("onNewCursorWithId:withData:withX:withY:withW:withH:withHotX:withHotY:returnException:");
		static readonly IntPtr selOnFreeCursor_Handle = Selector.GetHandle ("onFreeCursorWithId:returnException:");
		static readonly IntPtr selOnSetCursor_Handle = Selector.GetHandle ("onSetCursorWithId:returnException:");
		static readonly IntPtr selOnDefaultCursor_Handle = Selector.GetHandle ("onDefaultCursorReturnException:");
		static readonly IntPtr selOnClientConnected_Handle = Selector.GetHandle ("onClientConnectedReturnException:");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected ModernRDMClientWrapper (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == global::API.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal ModernRDMClientWrapper (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::API.Messaging.this_assembly;
		}

		[Export ("initWithClient:")]
		public ModernRDMClientWrapper (NSObject client) : base (NSObjectFlag.Empty)
		{
			if (client is null)
				throw new ArgumentNullException ("client");
			IsDirectBinding = GetType ().Assembly == global::API.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (global::API.Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, selInitWithClient_Handle, client.Handle), "initWithClient:");
			} else {
				InitializeHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, selInitWithClient_Handle, client.Handle), "initWithClient:");
			}
		}

		static NSException Exception (IntPtr exception_ptr) => exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);

		NSDictionary Credentials (IntPtr selector, string username, string password, string domain, out NSException exception)
		{
			IntPtr nsusername = NSString.CreateNative (username);
			IntPtr nspassword = NSString.CreateNative (password);
			IntPtr nsdomain = NSString.CreateNative (domain);
			IntPtr exception_ptr = IntPtr.Zero;
			IntPtr ret = IsDirectBinding
				? global::API.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr_IntPtr_ref_IntPtr (this.Handle, selector, nsusername, nspassword, nsdomain, ref exception_ptr)
				: global::API.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_ref_IntPtr (this.SuperHandle, selector, nsusername, nspassword, nsdomain, ref exception_ptr);
			NSString.ReleaseNative (nsusername);
			NSString.ReleaseNative (nspassword);
			NSString.ReleaseNative (nsdomain);
			exception = Exception (exception_ptr);
			return Runtime.GetNSObject<NSDictionary> (ret);
		}

		void Send (IntPtr selector, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selector, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selector, ref exception_ptr);
			}
			exception = Exception (exception_ptr);
		}

		void Send (IntPtr selector, uint id, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_UInt32_ref_IntPtr (this.Handle, selector, id, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_UInt32_ref_IntPtr (this.SuperHandle, selector, id, ref exception_ptr);
			}
			exception = Exception (exception_ptr);
		}

		[Export ("onAuthenticationWithUsername:withPassword:withDomain:returnException:")]
		public virtual NSDictionary OnAuthentication (string username, string password, string domain, out NSException exception)
			=> Credentials (selOnAuthentication_Handle, username, password, domain, out exception);

		[Export ("onGatewayAuthenticationWithUsername:withPassword:withDomain:returnException:")]
		public virtual NSDictionary OnGatewayAuthentication (string username, string password, string domain, out NSException exception)
			=> Credentials (selOnGatewayAuthentication_Handle, username, password, domain, out exception);

		[Export ("onConnectionLostReturnException:")]
		public virtual void OnConnectionLost (out NSException exception) => Send (selOnConnectionLost_Handle, out exception);

		[Export ("onDisconnectionCompletedReturnException:")]
		public virtual void OnDisconnectionCompleted (out NSException exception) => Send (selOnDisconnectionCompleted_Handle, out exception);

		[Export ("onDefaultCursorReturnException:")]
		public virtual void OnDefaultCursor (out NSException exception) => Send (selOnDefaultCursor_Handle, out exception);

		[Export ("onClientConnectedReturnException:")]
		public virtual void OnClientConnected (out NSException exception) => Send (selOnClientConnected_Handle, out exception);

		[Export ("onSetCursorWithId:returnException:")]
		public virtual void OnSetCursor (uint id, out NSException exception) => Send (selOnSetCursor_Handle, id, out exception);

		[Export ("onJumpMessageReceivedWithChannelName:withData:returnException:")]
		public virtual void OnJumpMessageReceived (string channelName, string data, out NSException exception)
		{
			IntPtr nschannelName = NSString.CreateNative (channelName);
			IntPtr nsdata = NSString.CreateNative (data);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_IntPtr_ref_IntPtr (this.Handle, selOnJumpMessageReceived_Handle, nschannelName, nsdata, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_ref_IntPtr (this.SuperHandle, selOnJumpMessageReceived_Handle, nschannelName, nsdata, ref exception_ptr);
			}
			NSString.ReleaseNative (nschannelName);
			NSString.ReleaseNative (nsdata);
			exception = Exception (exception_ptr);
		}

		[Export ("onErrorWithCode:returnException:")]
		public virtual void OnError (int code, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_ref_IntPtr (this.Handle, selOnError_Handle, code, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selOnError_Handle, code, ref exception_ptr);
			}
			exception = Exception (exception_ptr);
		}

		[Export ("onRegionUpdatedWithX:withY:withWidth:withHeight:returnException:")]
		public virtual void OnRegionUpdated (int x, int y, int width, int height, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_int_int_int_ref_IntPtr (this.Handle, selOnRegionUpdated_Handle, x, y, width, height, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_int_int_int_ref_IntPtr (this.SuperHandle, selOnRegionUpdated_Handle, x, y, width, height, ref exception_ptr);
			}
			exception = Exception (exception_ptr);
		}

		[Export ("onDesktopSizeChangedWithWidth:withHeight:returnException:")]
		public virtual void OnDesktopSizeChanged (int width, int height, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_int_ref_IntPtr (this.Handle, selOnDesktopSizeChanged_Handle, width, height, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_int_ref_IntPtr (this.SuperHandle, selOnDesktopSizeChanged_Handle, width, height, ref exception_ptr);
			}
			exception = Exception (exception_ptr);
		}

		[Export ("onServerClipboardWithText:returnException:")]
		public virtual void OnServerClipboard (string text, out NSException exception)
		{
			IntPtr nstext = NSString.CreateNative (text);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selOnServerClipboard_Handle, nstext, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selOnServerClipboard_Handle, nstext, ref exception_ptr);
			}
			NSString.ReleaseNative (nstext);
			exception = Exception (exception_ptr);
		}

		[Export ("onVerifyCertificateWithSubject:withIssuer:withFingerprint:returnException:")]
		public virtual bool OnVerifyCertificate (string subject, string issuer, string fingerprint, out NSException exception)
		{
			IntPtr nssubject = NSString.CreateNative (subject);
			IntPtr nsissuer = NSString.CreateNative (issuer);
			IntPtr nsfingerprint = NSString.CreateNative (fingerprint);
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret = IsDirectBinding
				? global::API.Messaging.bool_objc_msgSend_IntPtr_IntPtr_IntPtr_ref_IntPtr (this.Handle, selOnVerifyCertificate_Handle, nssubject, nsissuer, nsfingerprint, ref exception_ptr)
				: global::API.Messaging.bool_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_ref_IntPtr (this.SuperHandle, selOnVerifyCertificate_Handle, nssubject, nsissuer, nsfingerprint, ref exception_ptr);
			NSString.ReleaseNative (nssubject);
			NSString.ReleaseNative (nsissuer);
			NSString.ReleaseNative (nsfingerprint);
			exception = Exception (exception_ptr);
			return ret;
		}

		[Export ("onVerifyX509CertificateWithData:withHostname:withPort:withFlags:returnException:")]
		public virtual int OnVerifyX509Certificate (string data, string hostname, int port, uint flags, out NSException exception)
		{
			IntPtr nsdata = NSString.CreateNative (data);
			IntPtr nshostname = NSString.CreateNative (hostname);
			IntPtr exception_ptr = IntPtr.Zero;
			int ret = IsDirectBinding
				? global::API.Messaging.int_objc_msgSend_IntPtr_IntPtr_int_UInt32_ref_IntPtr (this.Handle, selOnVerifyX509Certificate_Handle, nsdata, nshostname, port, flags, ref exception_ptr)
				: global::API.Messaging.int_objc_msgSendSuper_IntPtr_IntPtr_int_UInt32_ref_IntPtr (this.SuperHandle, selOnVerifyX509Certificate_Handle, nsdata, nshostname, port, flags, ref exception_ptr);
			NSString.ReleaseNative (nsdata);
			NSString.ReleaseNative (nshostname);
			exception = Exception (exception_ptr);
			return ret;
		}

		[Export ("onNewCursorWithId:withData:withX:withY:withW:withH:withHotX:withHotY:returnException:")]
		public virtual void OnNewCursor (uint id, long data, int x, int y, int w, int h, int hotX, int hotY, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_UInt32_Int64_int_int_int_int_int_int_ref_IntPtr (this.Handle, selOnNewCursor_Handle, id, data, x, y, w, h, hotX, hotY, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_UInt32_Int64_int_int_int_int_int_int_ref_IntPtr (this.SuperHandle, selOnNewCursor_Handle, id, data, x, y, w, h, hotX, hotY, ref exception_ptr);
			}
			exception = Exception (exception_ptr);
		}

		[Export ("onFreeCursorWithId:returnException:")]
		public virtual long OnFreeCursor (uint id, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			long ret = IsDirectBinding
				? global::API.Messaging.Int64_objc_msgSend_UInt32_ref_IntPtr (this.Handle, selOnFreeCursor_Handle, id, ref exception_ptr)
				: global::API.Messaging.Int64_objc_msgSendSuper_UInt32_ref_IntPtr (this.SuperHandle, selOnFreeCursor_Handle, id, ref exception_ptr);
			exception = Exception (exception_ptr);
			return ret;
		}
	}
}
