using System;
using System.ComponentModel;
using Foundation;
using ObjCRuntime;

namespace Daldevel.FreeRDP.Wrapper
{
	/// <summary>
	/// The binding of the native ModernFreeRDPClientWrapper class that ModernFreeRDPClientWrapper.cs
	/// describes for the binding generator, with the gateway HTTP and RPC transport flags that
	/// RDPProxyImplementation also reads and writes. Every call follows that definition's error
	/// contract: a native failure comes back through the out exception, which is null on success.
	/// </summary>
	[Register ("ModernFreeRDPClientWrapper", true)]
	public class ModernFreeRDPClientWrapper : NSObject
	{
		static readonly IntPtr class_ptr = Class.GetHandle ("ModernFreeRDPClientWrapper");
		static readonly IntPtr selInitWithClient_Handle = Selector.GetHandle ("initWithClient:");
		static readonly IntPtr selAddRedirectedDriveWithName_withPath_returnException_Handle = Selector.GetHandle ("addRedirectedDriveWithName:withPath:returnException:");
		static readonly IntPtr selConnectReturnException_Handle = Selector.GetHandle ("connectReturnException:");
		static readonly IntPtr selDisconnectReturnException_Handle = Selector.GetHandle ("disconnectReturnException:");
		static readonly IntPtr selGetAllowDesktopCompositionReturnException_Handle = Selector.GetHandle ("getAllowDesktopCompositionReturnException:");
		static readonly IntPtr selGetAllowFontSmoothingReturnException_Handle = Selector.GetHandle ("getAllowFontSmoothingReturnException:");
		static readonly IntPtr selGetAlternateShellReturnException_Handle = Selector.GetHandle ("getAlternateShellReturnException:");
		static readonly IntPtr selGetBitmapCacheEnabledReturnException_Handle = Selector.GetHandle ("getBitmapCacheEnabledReturnException:");
		static readonly IntPtr selGetCodecLevelReturnException_Handle = Selector.GetHandle ("getCodecLevelReturnException:");
		static readonly IntPtr selGetColorDepthReturnException_Handle = Selector.GetHandle ("getColorDepthReturnException:");
		static readonly IntPtr selGetConnectedReturnException_Handle = Selector.GetHandle ("getConnectedReturnException:");
		static readonly IntPtr selGetConsoleModeReturnException_Handle = Selector.GetHandle ("getConsoleModeReturnException:");
		static readonly IntPtr selGetDesktopScaleFactorReturnException_Handle = Selector.GetHandle ("getDesktopScaleFactorReturnException:");
		static readonly IntPtr selGetDeviceScaleFactorReturnException_Handle = Selector.GetHandle ("getDeviceScaleFactorReturnException:");
		static readonly IntPtr selGetDisableFullWindowDragReturnException_Handle = Selector.GetHandle ("getDisableFullWindowDragReturnException:");
		static readonly IntPtr selGetDisableMenuAnimsReturnException_Handle = Selector.GetHandle ("getDisableMenuAnimsReturnException:");
		static readonly IntPtr selGetDisableThemesReturnException_Handle = Selector.GetHandle ("getDisableThemesReturnException:");
		static readonly IntPtr selGetDisableWallpaperReturnException_Handle = Selector.GetHandle ("getDisableWallpaperReturnException:");
		static readonly IntPtr selGetDomainReturnException_Handle = Selector.GetHandle ("getDomainReturnException:");
		static readonly IntPtr selGetErrorInfoString_returnException_Handle = Selector.GetHandle ("getErrorInfoString:returnException:");
		static readonly IntPtr selGetGatewayBypassLocalReturnException_Handle = Selector.GetHandle ("getGatewayBypassLocalReturnException:");
		static readonly IntPtr selGetGatewayDomainReturnException_Handle = Selector.GetHandle ("getGatewayDomainReturnException:");
		static readonly IntPtr selGetGatewayHttpTransportReturnException_Handle = Selector.GetHandle ("getGatewayHttpTransportReturnException:");
		static readonly IntPtr selGetGatewayRPCTransportReturnException_Handle = Selector.GetHandle ("getGatewayRPCTransportReturnException:");
		static readonly IntPtr selGetGatewayHostnameReturnException_Handle = Selector.GetHandle ("getGatewayHostnameReturnException:");
		static readonly IntPtr selGetGatewayPasswordReturnException_Handle = Selector.GetHandle ("getGatewayPasswordReturnException:");
		static readonly IntPtr selGetGatewayPortReturnException_Handle = Selector.GetHandle ("getGatewayPortReturnException:");
		static readonly IntPtr selGetGatewayUsernameReturnException_Handle = Selector.GetHandle ("getGatewayUsernameReturnException:");
		static readonly IntPtr selGetHeightReturnException_Handle = Selector.GetHandle ("getHeightReturnException:");
		static readonly IntPtr selGetHostReturnException_Handle = Selector.GetHandle ("getHostReturnException:");
		static readonly IntPtr selGetIsJumpHostReturnException_Handle = Selector.GetHandle ("getIsJumpHostReturnException:");
		static readonly IntPtr selGetKeyboardLayoutReturnException_Handle = Selector.GetHandle ("getKeyboardLayoutReturnException:");
		static readonly IntPtr selGetLoadBalanceInfoReturnException_Handle = Selector.GetHandle ("getLoadBalanceInfoReturnException:");
		static readonly IntPtr selGetLogFileNameReturnException_Handle = Selector.GetHandle ("getLogFileNameReturnException:");
		static readonly IntPtr selGetLogFilePathReturnException_Handle = Selector.GetHandle ("getLogFilePathReturnException:");
		static readonly IntPtr selGetPasswordReturnException_Handle = Selector.GetHandle ("getPasswordReturnException:");
		static readonly IntPtr selGetPortReturnException_Handle = Selector.GetHandle ("getPortReturnException:");
		static readonly IntPtr selGetPreConnectionBlobReturnException_Handle = Selector.GetHandle ("getPreConnectionBlobReturnException:");
		static readonly IntPtr selGetRedirectAllDrivesReturnException_Handle = Selector.GetHandle ("getRedirectAllDrivesReturnException:");
		static readonly IntPtr selGetRedirectAudioReturnException_Handle = Selector.GetHandle ("getRedirectAudioReturnException:");
		static readonly IntPtr selGetRedirectCaptureReturnException_Handle = Selector.GetHandle ("getRedirectCaptureReturnException:");
		static readonly IntPtr selGetRedirectClipboardReturnException_Handle = Selector.GetHandle ("getRedirectClipboardReturnException:");
		static readonly IntPtr selGetRedirectHomeDriveReturnException_Handle = Selector.GetHandle ("getRedirectHomeDriveReturnException:");
		static readonly IntPtr selGetRedirectPrintersReturnException_Handle = Selector.GetHandle ("getRedirectPrintersReturnException:");
		static readonly IntPtr selGetRedirectSmartcardsReturnException_Handle = Selector.GetHandle ("getRedirectSmartcardsReturnException:");
		static readonly IntPtr selGetRestrictedAdminModeReturnException_Handle = Selector.GetHandle ("getRestrictedAdminModeReturnException:");
		static readonly IntPtr selGetShellWorkingDirectoryReturnException_Handle = Selector.GetHandle ("getShellWorkingDirectoryReturnException:");
		static readonly IntPtr selGetSmartSizingReturnException_Handle = Selector.GetHandle ("getSmartSizingReturnException:");
		static readonly IntPtr selGetUseNLAReturnException_Handle = Selector.GetHandle ("getUseNLAReturnException:");
		static readonly IntPtr selGetUseTLSReturnException_Handle = Selector.GetHandle ("getUseTLSReturnException:");
		static readonly IntPtr selGetUsernameReturnException_Handle = Selector.GetHandle ("getUsernameReturnException:");
		static readonly IntPtr selGetWidthReturnException_Handle = Selector.GetHandle ("getWidthReturnException:");
		static readonly IntPtr selSendClipboardWithText_withLength_returnException_Handle = Selector.GetHandle ("sendClipboardWithText:withLength:returnException:");
		static readonly IntPtr selSendKeyboardInputWithKeyFlags_withScancode_returnException_Handle = Selector.GetHandle ("sendKeyboardInputWithKeyFlags:withScancode:returnException:");
		static readonly IntPtr selSendMouseInputWithFlags_withX_withY_returnException_Handle = Selector.GetHandle ("sendMouseInputWithFlags:withX:withY:returnException:");
		static readonly IntPtr selSendOnVirtualChannelWithChannelName_withData_returnException_Handle = Selector.GetHandle ("sendOnVirtualChannelWithChannelName:withData:returnException:");
		static readonly IntPtr selSendUnicodeKeyboardInputWithUnicode_returnException_Handle = Selector.GetHandle ("sendUnicodeKeyboardInputWithUnicode:returnException:");
		static readonly IntPtr selSetAllowDesktopComposition_returnException_Handle = Selector.GetHandle ("setAllowDesktopComposition:returnException:");
		static readonly IntPtr selSetAllowFontSmoothing_returnException_Handle = Selector.GetHandle ("setAllowFontSmoothing:returnException:");
		static readonly IntPtr selSetAlternateShell_returnException_Handle = Selector.GetHandle ("setAlternateShell:returnException:");
		static readonly IntPtr selSetBitmapCacheEnabled_returnException_Handle = Selector.GetHandle ("setBitmapCacheEnabled:returnException:");
		static readonly IntPtr selSetCodecLevel_returnException_Handle = Selector.GetHandle ("setCodecLevel:returnException:");
		static readonly IntPtr selSetColorDepth_returnException_Handle = Selector.GetHandle ("setColorDepth:returnException:");
		static readonly IntPtr selSetConsoleMode_returnException_Handle = Selector.GetHandle ("setConsoleMode:returnException:");
		static readonly IntPtr selSetDesktopScaleFactor_returnException_Handle = Selector.GetHandle ("setDesktopScaleFactor:returnException:");
		static readonly IntPtr selSetDeviceScaleFactor_returnException_Handle = Selector.GetHandle ("setDeviceScaleFactor:returnException:");
		static readonly IntPtr selSetDisableFullWindowDrag_returnException_Handle = Selector.GetHandle ("setDisableFullWindowDrag:returnException:");
		static readonly IntPtr selSetDisableMenuAnims_returnException_Handle = Selector.GetHandle ("setDisableMenuAnims:returnException:");
		static readonly IntPtr selSetDisableThemes_returnException_Handle = Selector.GetHandle ("setDisableThemes:returnException:");
		static readonly IntPtr selSetDisableWallpaper_returnException_Handle = Selector.GetHandle ("setDisableWallpaper:returnException:");
		static readonly IntPtr selSetDomain_returnException_Handle = Selector.GetHandle ("setDomain:returnException:");
		static readonly IntPtr selSetGatewayBypassLocal_returnException_Handle = Selector.GetHandle ("setGatewayBypassLocal:returnException:");
		static readonly IntPtr selSetGatewayDomain_returnException_Handle = Selector.GetHandle ("setGatewayDomain:returnException:");
		static readonly IntPtr selSetGatewayHttpTransport_returnException_Handle = Selector.GetHandle ("setGatewayHttpTransport:returnException:");
		static readonly IntPtr selSetGatewayRPCTransport_returnException_Handle = Selector.GetHandle ("setGatewayRPCTransport:returnException:");
		static readonly IntPtr selSetGatewayHostname_returnException_Handle = Selector.GetHandle ("setGatewayHostname:returnException:");
		static readonly IntPtr selSetGatewayPassword_returnException_Handle = Selector.GetHandle ("setGatewayPassword:returnException:");
		static readonly IntPtr selSetGatewayPort_returnException_Handle = Selector.GetHandle ("setGatewayPort:returnException:");
		static readonly IntPtr selSetGatewayUsername_returnException_Handle = Selector.GetHandle ("setGatewayUsername:returnException:");
		static readonly IntPtr selSetHeight_returnException_Handle = Selector.GetHandle ("setHeight:returnException:");
		static readonly IntPtr selSetHost_returnException_Handle = Selector.GetHandle ("setHost:returnException:");
		static readonly IntPtr selSetIsJumpHost_returnException_Handle = Selector.GetHandle ("setIsJumpHost:returnException:");
		static readonly IntPtr selSetKeyboardLayout_returnException_Handle = Selector.GetHandle ("setKeyboardLayout:returnException:");
		static readonly IntPtr selSetLoadBalanceInfo_returnException_Handle = Selector.GetHandle ("setLoadBalanceInfo:returnException:");
		static readonly IntPtr selSetLogFileName_returnException_Handle = Selector.GetHandle ("setLogFileName:returnException:");
		static readonly IntPtr selSetLogFilePath_returnException_Handle = Selector.GetHandle ("setLogFilePath:returnException:");
		static readonly IntPtr selSetPassword_returnException_Handle = Selector.GetHandle ("setPassword:returnException:");
		static readonly IntPtr selSetPort_returnException_Handle = Selector.GetHandle ("setPort:returnException:");
		static readonly IntPtr selSetPreConnectionBlob_returnException_Handle = Selector.GetHandle ("setPreConnectionBlob:returnException:");
		static readonly IntPtr selSetRedirectAllDrives_returnException_Handle = Selector.GetHandle ("setRedirectAllDrives:returnException:");
		static readonly IntPtr selSetRedirectAudio_returnException_Handle = Selector.GetHandle ("setRedirectAudio:returnException:");
		static readonly IntPtr selSetRedirectCapture_returnException_Handle = Selector.GetHandle ("setRedirectCapture:returnException:");
		static readonly IntPtr selSetRedirectClipboard_returnException_Handle = Selector.GetHandle ("setRedirectClipboard:returnException:");
		static readonly IntPtr selSetRedirectHomeDrive_returnException_Handle = Selector.GetHandle ("setRedirectHomeDrive:returnException:");
		static readonly IntPtr selSetRedirectPrinters_returnException_Handle = Selector.GetHandle ("setRedirectPrinters:returnException:");
		static readonly IntPtr selSetRedirectSmartcards_returnException_Handle = Selector.GetHandle ("setRedirectSmartcards:returnException:");
		static readonly IntPtr selSetRestrictedAdminMode_returnException_Handle = Selector.GetHandle ("setRestrictedAdminMode:returnException:");
		static readonly IntPtr selSetShellWorkingDirectory_returnException_Handle = Selector.GetHandle ("setShellWorkingDirectory:returnException:");
		static readonly IntPtr selSetSmartSizing_returnException_Handle = Selector.GetHandle ("setSmartSizing:returnException:");
		static readonly IntPtr selSetUseNLA_returnException_Handle = Selector.GetHandle ("setUseNLA:returnException:");
		static readonly IntPtr selSetUseTLS_returnException_Handle = Selector.GetHandle ("setUseTLS:returnException:");
		static readonly IntPtr selSetUsername_returnException_Handle = Selector.GetHandle ("setUsername:returnException:");
		static readonly IntPtr selSetWidth_returnException_Handle = Selector.GetHandle ("setWidth:returnException:");
		static readonly IntPtr selStartUpdateProcessReturnException_Handle = Selector.GetHandle ("startUpdateProcessReturnException:");

		public override IntPtr ClassHandle { get { return class_ptr; } }

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected ModernFreeRDPClientWrapper (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == global::API.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		protected internal ModernFreeRDPClientWrapper (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == global::API.Messaging.this_assembly;
		}

		[Export ("initWithClient:")]
		public ModernFreeRDPClientWrapper (NSObject client) : base (NSObjectFlag.Empty)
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

		[Export ("addRedirectedDriveWithName:withPath:returnException:")]
		public virtual void AddRedirectedDrive (string name, string path, out NSException exception)
		{
			IntPtr nsname = NSString.CreateNative (name);
			IntPtr nspath = NSString.CreateNative (path);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_IntPtr_ref_IntPtr (this.Handle, selAddRedirectedDriveWithName_withPath_returnException_Handle, nsname, nspath, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_ref_IntPtr (this.SuperHandle, selAddRedirectedDriveWithName_withPath_returnException_Handle, nsname, nspath, ref exception_ptr);
			}
			NSString.ReleaseNative (nspath);
			NSString.ReleaseNative (nsname);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("connectReturnException:")]
		public virtual int Connect (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_ref_IntPtr (this.Handle, selConnectReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selConnectReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("disconnectReturnException:")]
		public virtual void Disconnect (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selDisconnectReturnException_Handle, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selDisconnectReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("getAllowDesktopCompositionReturnException:")]
		public virtual bool GetAllowDesktopComposition (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetAllowDesktopCompositionReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetAllowDesktopCompositionReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getAllowFontSmoothingReturnException:")]
		public virtual bool GetAllowFontSmoothing (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetAllowFontSmoothingReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetAllowFontSmoothingReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getAlternateShellReturnException:")]
		public virtual string GetAlternateShell (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetAlternateShellReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetAlternateShellReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getBitmapCacheEnabledReturnException:")]
		public virtual bool GetBitmapCacheEnabled (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetBitmapCacheEnabledReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetBitmapCacheEnabledReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getCodecLevelReturnException:")]
		public virtual int GetCodecLevel (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_ref_IntPtr (this.Handle, selGetCodecLevelReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetCodecLevelReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getColorDepthReturnException:")]
		public virtual int GetColorDepth (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_ref_IntPtr (this.Handle, selGetColorDepthReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetColorDepthReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getConnectedReturnException:")]
		public virtual bool GetConnected (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetConnectedReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetConnectedReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getConsoleModeReturnException:")]
		public virtual bool GetConsoleMode (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetConsoleModeReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetConsoleModeReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getDesktopScaleFactorReturnException:")]
		public virtual int GetDesktopScaleFactor (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_ref_IntPtr (this.Handle, selGetDesktopScaleFactorReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetDesktopScaleFactorReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getDeviceScaleFactorReturnException:")]
		public virtual int GetDeviceScaleFactor (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_ref_IntPtr (this.Handle, selGetDeviceScaleFactorReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetDeviceScaleFactorReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getDisableFullWindowDragReturnException:")]
		public virtual bool GetDisableFullWindowDrag (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetDisableFullWindowDragReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetDisableFullWindowDragReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getDisableMenuAnimsReturnException:")]
		public virtual bool GetDisableMenuAnims (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetDisableMenuAnimsReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetDisableMenuAnimsReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getDisableThemesReturnException:")]
		public virtual bool GetDisableThemes (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetDisableThemesReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetDisableThemesReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getDisableWallpaperReturnException:")]
		public virtual bool GetDisableWallpaper (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetDisableWallpaperReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetDisableWallpaperReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getDomainReturnException:")]
		public virtual string GetDomain (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetDomainReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetDomainReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getErrorInfoString:returnException:")]
		public virtual string GetErrorInfoString (int code, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_int_ref_IntPtr (this.Handle, selGetErrorInfoString_returnException_Handle, code, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selGetErrorInfoString_returnException_Handle, code, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getGatewayBypassLocalReturnException:")]
		public virtual bool GetGatewayBypassLocal (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetGatewayBypassLocalReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetGatewayBypassLocalReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getGatewayDomainReturnException:")]
		public virtual string GetGatewayDomain (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetGatewayDomainReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetGatewayDomainReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getGatewayHttpTransportReturnException:")]
		public virtual bool GetGatewayHttpTransport (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetGatewayHttpTransportReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetGatewayHttpTransportReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getGatewayRPCTransportReturnException:")]
		public virtual bool GetGatewayRPCTransport (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetGatewayRPCTransportReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetGatewayRPCTransportReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getGatewayHostnameReturnException:")]
		public virtual string GetGatewayHostname (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetGatewayHostnameReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetGatewayHostnameReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getGatewayPasswordReturnException:")]
		public virtual string GetGatewayPassword (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetGatewayPasswordReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetGatewayPasswordReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getGatewayPortReturnException:")]
		public virtual uint GetGatewayPort (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			uint ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.UInt32_objc_msgSend_ref_IntPtr (this.Handle, selGetGatewayPortReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.UInt32_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetGatewayPortReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getGatewayUsernameReturnException:")]
		public virtual string GetGatewayUsername (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetGatewayUsernameReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetGatewayUsernameReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getHeightReturnException:")]
		public virtual int GetHeight (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_ref_IntPtr (this.Handle, selGetHeightReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetHeightReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getHostReturnException:")]
		public virtual string GetHost (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetHostReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetHostReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getIsJumpHostReturnException:")]
		public virtual bool GetIsJumpHost (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetIsJumpHostReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetIsJumpHostReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getKeyboardLayoutReturnException:")]
		public virtual int GetKeyboardLayout (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_ref_IntPtr (this.Handle, selGetKeyboardLayoutReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetKeyboardLayoutReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getLoadBalanceInfoReturnException:")]
		public virtual string GetLoadBalanceInfo (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetLoadBalanceInfoReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetLoadBalanceInfoReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getLogFileNameReturnException:")]
		public virtual string GetLogFileName (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetLogFileNameReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetLogFileNameReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getLogFilePathReturnException:")]
		public virtual string GetLogFilePath (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetLogFilePathReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetLogFilePathReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getPasswordReturnException:")]
		public virtual string GetPassword (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetPasswordReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetPasswordReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getPortReturnException:")]
		public virtual uint GetPort (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			uint ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.UInt32_objc_msgSend_ref_IntPtr (this.Handle, selGetPortReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.UInt32_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetPortReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getPreConnectionBlobReturnException:")]
		public virtual string GetPreConnectionBlob (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetPreConnectionBlobReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetPreConnectionBlobReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getRedirectAllDrivesReturnException:")]
		public virtual bool GetRedirectAllDrives (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetRedirectAllDrivesReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetRedirectAllDrivesReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getRedirectAudioReturnException:")]
		public virtual int GetRedirectAudio (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_ref_IntPtr (this.Handle, selGetRedirectAudioReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetRedirectAudioReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getRedirectCaptureReturnException:")]
		public virtual bool GetRedirectCapture (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetRedirectCaptureReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetRedirectCaptureReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getRedirectClipboardReturnException:")]
		public virtual bool GetRedirectClipboard (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetRedirectClipboardReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetRedirectClipboardReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getRedirectHomeDriveReturnException:")]
		public virtual bool GetRedirectHomeDrive (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetRedirectHomeDriveReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetRedirectHomeDriveReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getRedirectPrintersReturnException:")]
		public virtual bool GetRedirectPrinters (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetRedirectPrintersReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetRedirectPrintersReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getRedirectSmartcardsReturnException:")]
		public virtual bool GetRedirectSmartcards (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetRedirectSmartcardsReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetRedirectSmartcardsReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getRestrictedAdminModeReturnException:")]
		public virtual bool GetRestrictedAdminMode (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetRestrictedAdminModeReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetRestrictedAdminModeReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getShellWorkingDirectoryReturnException:")]
		public virtual string GetShellWorkingDirectory (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetShellWorkingDirectoryReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetShellWorkingDirectoryReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getSmartSizingReturnException:")]
		public virtual bool GetSmartSizing (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetSmartSizingReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetSmartSizingReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getUseNLAReturnException:")]
		public virtual bool GetUseNLA (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetUseNLAReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetUseNLAReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getUseTLSReturnException:")]
		public virtual bool GetUseTLS (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			bool ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.bool_objc_msgSend_ref_IntPtr (this.Handle, selGetUseTLSReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.bool_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetUseTLSReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getUsernameReturnException:")]
		public virtual string GetUsername (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			string ret;
			if (IsDirectBinding) {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSend_ref_IntPtr (this.Handle, selGetUsernameReturnException_Handle, ref exception_ptr));
			} else {
				ret = NSString.FromHandle (global::API.Messaging.IntPtr_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetUsernameReturnException_Handle, ref exception_ptr));
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("getWidthReturnException:")]
		public virtual int GetWidth (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			int ret;
			if (IsDirectBinding) {
				ret = global::API.Messaging.int_objc_msgSend_ref_IntPtr (this.Handle, selGetWidthReturnException_Handle, ref exception_ptr);
			} else {
				ret = global::API.Messaging.int_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selGetWidthReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
			return ret;
		}

		[Export ("sendClipboardWithText:withLength:returnException:")]
		public virtual void SendClipboard (string text, int length, out NSException exception)
		{
			IntPtr nstext = NSString.CreateNative (text);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_int_ref_IntPtr (this.Handle, selSendClipboardWithText_withLength_returnException_Handle, nstext, length, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_int_ref_IntPtr (this.SuperHandle, selSendClipboardWithText_withLength_returnException_Handle, nstext, length, ref exception_ptr);
			}
			NSString.ReleaseNative (nstext);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("sendKeyboardInputWithKeyFlags:withScancode:returnException:")]
		public virtual void SendKeyboardInput (int keyFlags, uint scancode, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_UInt32_ref_IntPtr (this.Handle, selSendKeyboardInputWithKeyFlags_withScancode_returnException_Handle, keyFlags, scancode, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_UInt32_ref_IntPtr (this.SuperHandle, selSendKeyboardInputWithKeyFlags_withScancode_returnException_Handle, keyFlags, scancode, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("sendMouseInputWithFlags:withX:withY:returnException:")]
		public virtual void SendMouseInput (int flags, int x, int y, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_int_int_ref_IntPtr (this.Handle, selSendMouseInputWithFlags_withX_withY_returnException_Handle, flags, x, y, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_int_int_ref_IntPtr (this.SuperHandle, selSendMouseInputWithFlags_withX_withY_returnException_Handle, flags, x, y, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("sendOnVirtualChannelWithChannelName:withData:returnException:")]
		public virtual void SendOnVirtualChannel (string channelName, string data, out NSException exception)
		{
			IntPtr nschannelName = NSString.CreateNative (channelName);
			IntPtr nsdata = NSString.CreateNative (data);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_IntPtr_ref_IntPtr (this.Handle, selSendOnVirtualChannelWithChannelName_withData_returnException_Handle, nschannelName, nsdata, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_ref_IntPtr (this.SuperHandle, selSendOnVirtualChannelWithChannelName_withData_returnException_Handle, nschannelName, nsdata, ref exception_ptr);
			}
			NSString.ReleaseNative (nsdata);
			NSString.ReleaseNative (nschannelName);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("sendUnicodeKeyboardInputWithUnicode:returnException:")]
		public virtual void SendUnicodeKeyboardInput (char unicode, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_UInt16_ref_IntPtr (this.Handle, selSendUnicodeKeyboardInputWithUnicode_returnException_Handle, (ushort) unicode, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_UInt16_ref_IntPtr (this.SuperHandle, selSendUnicodeKeyboardInputWithUnicode_returnException_Handle, (ushort) unicode, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setAllowDesktopComposition:returnException:")]
		public virtual void SetAllowDesktopComposition (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetAllowDesktopComposition_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetAllowDesktopComposition_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setAllowFontSmoothing:returnException:")]
		public virtual void SetAllowFontSmoothing (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetAllowFontSmoothing_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetAllowFontSmoothing_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setAlternateShell:returnException:")]
		public virtual void SetAlternateShell (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetAlternateShell_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetAlternateShell_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setBitmapCacheEnabled:returnException:")]
		public virtual void SetBitmapCacheEnabled (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetBitmapCacheEnabled_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetBitmapCacheEnabled_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setCodecLevel:returnException:")]
		public virtual void SetCodecLevel (int value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_ref_IntPtr (this.Handle, selSetCodecLevel_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selSetCodecLevel_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setColorDepth:returnException:")]
		public virtual void SetColorDepth (int value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_ref_IntPtr (this.Handle, selSetColorDepth_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selSetColorDepth_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setConsoleMode:returnException:")]
		public virtual void SetConsoleMode (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetConsoleMode_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetConsoleMode_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setDesktopScaleFactor:returnException:")]
		public virtual void SetDesktopScaleFactor (int value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_ref_IntPtr (this.Handle, selSetDesktopScaleFactor_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selSetDesktopScaleFactor_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setDeviceScaleFactor:returnException:")]
		public virtual void SetDeviceScaleFactor (int value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_ref_IntPtr (this.Handle, selSetDeviceScaleFactor_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selSetDeviceScaleFactor_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setDisableFullWindowDrag:returnException:")]
		public virtual void SetDisableFullWindowDrag (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetDisableFullWindowDrag_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetDisableFullWindowDrag_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setDisableMenuAnims:returnException:")]
		public virtual void SetDisableMenuAnims (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetDisableMenuAnims_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetDisableMenuAnims_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setDisableThemes:returnException:")]
		public virtual void SetDisableThemes (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetDisableThemes_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetDisableThemes_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setDisableWallpaper:returnException:")]
		public virtual void SetDisableWallpaper (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetDisableWallpaper_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetDisableWallpaper_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setDomain:returnException:")]
		public virtual void SetDomain (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetDomain_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetDomain_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setGatewayBypassLocal:returnException:")]
		public virtual void SetGatewayBypassLocal (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetGatewayBypassLocal_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetGatewayBypassLocal_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setGatewayDomain:returnException:")]
		public virtual void SetGatewayDomain (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetGatewayDomain_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetGatewayDomain_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setGatewayHttpTransport:returnException:")]
		public virtual void SetGatewayHttpTransport (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetGatewayHttpTransport_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetGatewayHttpTransport_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setGatewayRPCTransport:returnException:")]
		public virtual void SetGatewayRPCTransport (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetGatewayRPCTransport_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetGatewayRPCTransport_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setGatewayHostname:returnException:")]
		public virtual void SetGatewayHostname (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetGatewayHostname_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetGatewayHostname_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setGatewayPassword:returnException:")]
		public virtual void SetGatewayPassword (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetGatewayPassword_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetGatewayPassword_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setGatewayPort:returnException:")]
		public virtual void SetGatewayPort (uint value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_UInt32_ref_IntPtr (this.Handle, selSetGatewayPort_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_UInt32_ref_IntPtr (this.SuperHandle, selSetGatewayPort_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setGatewayUsername:returnException:")]
		public virtual void SetGatewayUsername (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetGatewayUsername_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetGatewayUsername_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setHeight:returnException:")]
		public virtual void SetHeight (int value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_ref_IntPtr (this.Handle, selSetHeight_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selSetHeight_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setHost:returnException:")]
		public virtual void SetHost (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetHost_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetHost_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setIsJumpHost:returnException:")]
		public virtual void SetIsJumpHost (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetIsJumpHost_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetIsJumpHost_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setKeyboardLayout:returnException:")]
		public virtual void SetKeyboardLayout (int value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_ref_IntPtr (this.Handle, selSetKeyboardLayout_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selSetKeyboardLayout_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setLoadBalanceInfo:returnException:")]
		public virtual void SetLoadBalanceInfo (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetLoadBalanceInfo_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetLoadBalanceInfo_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setLogFileName:returnException:")]
		public virtual void SetLogFileName (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetLogFileName_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetLogFileName_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setLogFilePath:returnException:")]
		public virtual void SetLogFilePath (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetLogFilePath_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetLogFilePath_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setPassword:returnException:")]
		public virtual void SetPassword (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetPassword_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetPassword_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setPort:returnException:")]
		public virtual void SetPort (uint value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_UInt32_ref_IntPtr (this.Handle, selSetPort_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_UInt32_ref_IntPtr (this.SuperHandle, selSetPort_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setPreConnectionBlob:returnException:")]
		public virtual void SetPreConnectionBlob (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetPreConnectionBlob_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetPreConnectionBlob_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setRedirectAllDrives:returnException:")]
		public virtual void SetRedirectAllDrives (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetRedirectAllDrives_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetRedirectAllDrives_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setRedirectAudio:returnException:")]
		public virtual void SetRedirectAudio (int value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_ref_IntPtr (this.Handle, selSetRedirectAudio_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selSetRedirectAudio_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setRedirectCapture:returnException:")]
		public virtual void SetRedirectCapture (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetRedirectCapture_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetRedirectCapture_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setRedirectClipboard:returnException:")]
		public virtual void SetRedirectClipboard (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetRedirectClipboard_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetRedirectClipboard_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setRedirectHomeDrive:returnException:")]
		public virtual void SetRedirectHomeDrive (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetRedirectHomeDrive_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetRedirectHomeDrive_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setRedirectPrinters:returnException:")]
		public virtual void SetRedirectPrinters (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetRedirectPrinters_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetRedirectPrinters_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setRedirectSmartcards:returnException:")]
		public virtual void SetRedirectSmartcards (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetRedirectSmartcards_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetRedirectSmartcards_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setRestrictedAdminMode:returnException:")]
		public virtual void SetRestrictedAdminMode (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetRestrictedAdminMode_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetRestrictedAdminMode_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setShellWorkingDirectory:returnException:")]
		public virtual void SetShellWorkingDirectory (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetShellWorkingDirectory_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetShellWorkingDirectory_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setSmartSizing:returnException:")]
		public virtual void SetSmartSizing (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetSmartSizing_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetSmartSizing_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setUseNLA:returnException:")]
		public virtual void SetUseNLA (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetUseNLA_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetUseNLA_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setUseTLS:returnException:")]
		public virtual void SetUseTLS (bool value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_bool_ref_IntPtr (this.Handle, selSetUseTLS_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_bool_ref_IntPtr (this.SuperHandle, selSetUseTLS_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setUsername:returnException:")]
		public virtual void SetUsername (string value, out NSException exception)
		{
			IntPtr nsvalue = NSString.CreateNative (value);
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_IntPtr_ref_IntPtr (this.Handle, selSetUsername_returnException_Handle, nsvalue, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_IntPtr_ref_IntPtr (this.SuperHandle, selSetUsername_returnException_Handle, nsvalue, ref exception_ptr);
			}
			NSString.ReleaseNative (nsvalue);
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("setWidth:returnException:")]
		public virtual void SetWidth (int value, out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_int_ref_IntPtr (this.Handle, selSetWidth_returnException_Handle, value, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_int_ref_IntPtr (this.SuperHandle, selSetWidth_returnException_Handle, value, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}

		[Export ("startUpdateProcessReturnException:")]
		public virtual void StartUpdateProcess (out NSException exception)
		{
			IntPtr exception_ptr = IntPtr.Zero;
			if (IsDirectBinding) {
				global::API.Messaging.void_objc_msgSend_ref_IntPtr (this.Handle, selStartUpdateProcessReturnException_Handle, ref exception_ptr);
			} else {
				global::API.Messaging.void_objc_msgSendSuper_ref_IntPtr (this.SuperHandle, selStartUpdateProcessReturnException_Handle, ref exception_ptr);
			}
			exception = exception_ptr == IntPtr.Zero ? null : Runtime.GetNSObject<NSException> (exception_ptr);
		}
	}
}
