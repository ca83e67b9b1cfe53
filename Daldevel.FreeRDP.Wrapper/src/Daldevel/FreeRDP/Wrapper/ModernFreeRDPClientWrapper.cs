using System;
using System.Collections.Concurrent;

using ObjCRuntime;
using Foundation;
using AppKit;
using CoreGraphics;

namespace Daldevel.FreeRDP.Wrapper
{
	// @interface ModernFreeRDPClientWrapper : NSObject
	[BaseType (typeof(NSObject),
        Name="ModernFreeRDPClientWrapper")]
	partial interface ModernFreeRDPClientWrapper
	{
		// -(id _Nonnull)initWithClient:(NSObject* _Nonnull)client;
		[Export ("initWithClient:")]
		IntPtr Constructor(NSObject client);

		// -(void)addRedirectedDriveWithName:(NSString* _Nullable)name withPath:(NSString* _Nullable)path returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("addRedirectedDriveWithName:withPath:returnException:")]
		void AddRedirectedDrive ([NullAllowed] string name, [NullAllowed] string path, out NSException exception);

		// -(int)connectReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("connectReturnException:")]
		int Connect (out NSException exception);

		// -(void)disconnectReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("disconnectReturnException:")]
		void Disconnect (out NSException exception);

		// -(BOOL)getAllowDesktopCompositionReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getAllowDesktopCompositionReturnException:")]
		bool GetAllowDesktopComposition (out NSException exception);

		// -(BOOL)getAllowFontSmoothingReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getAllowFontSmoothingReturnException:")]
		bool GetAllowFontSmoothing (out NSException exception);

		// -(NSString* _Nonnull)getAlternateShellReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getAlternateShellReturnException:")]
		string GetAlternateShell (out NSException exception);

		// -(BOOL)getBitmapCacheEnabledReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getBitmapCacheEnabledReturnException:")]
		bool GetBitmapCacheEnabled (out NSException exception);

		// -(int)getCodecLevelReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getCodecLevelReturnException:")]
		int GetCodecLevel (out NSException exception);

		// -(int)getColorDepthReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getColorDepthReturnException:")]
		int GetColorDepth (out NSException exception);

		// -(BOOL)getConnectedReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getConnectedReturnException:")]
		bool GetConnected (out NSException exception);

		// -(BOOL)getConsoleModeReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getConsoleModeReturnException:")]
		bool GetConsoleMode (out NSException exception);

		// -(int)getDesktopScaleFactorReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getDesktopScaleFactorReturnException:")]
		int GetDesktopScaleFactor (out NSException exception);

		// -(int)getDeviceScaleFactorReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getDeviceScaleFactorReturnException:")]
		int GetDeviceScaleFactor (out NSException exception);

		// -(BOOL)getDisableFullWindowDragReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getDisableFullWindowDragReturnException:")]
		bool GetDisableFullWindowDrag (out NSException exception);

		// -(BOOL)getDisableMenuAnimsReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getDisableMenuAnimsReturnException:")]
		bool GetDisableMenuAnims (out NSException exception);

		// -(BOOL)getDisableThemesReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getDisableThemesReturnException:")]
		bool GetDisableThemes (out NSException exception);

		// -(BOOL)getDisableWallpaperReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getDisableWallpaperReturnException:")]
		bool GetDisableWallpaper (out NSException exception);

		// -(NSString* _Nonnull)getDomainReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getDomainReturnException:")]
		string GetDomain (out NSException exception);

		// -(NSString* _Nonnull)getErrorInfoString:(int)code returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getErrorInfoString:returnException:")]
		string GetErrorInfoString (int code, out NSException exception);

		// -(BOOL)getGatewayBypassLocalReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getGatewayBypassLocalReturnException:")]
		bool GetGatewayBypassLocal (out NSException exception);

		// -(NSString* _Nonnull)getGatewayDomainReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getGatewayDomainReturnException:")]
		string GetGatewayDomain (out NSException exception);

		// -(NSString* _Nonnull)getGatewayHostnameReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getGatewayHostnameReturnException:")]
		string GetGatewayHostname (out NSException exception);

		// -(NSString* _Nonnull)getGatewayPasswordReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getGatewayPasswordReturnException:")]
		string GetGatewayPassword (out NSException exception);

		// -(unsigned int)getGatewayPortReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getGatewayPortReturnException:")]
		uint GetGatewayPort (out NSException exception);

		// -(NSString* _Nonnull)getGatewayUsernameReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getGatewayUsernameReturnException:")]
		string GetGatewayUsername (out NSException exception);

		// -(int)getHeightReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getHeightReturnException:")]
		int GetHeight (out NSException exception);

		// -(NSString* _Nonnull)getHostReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getHostReturnException:")]
		string GetHost (out NSException exception);

		// -(BOOL)getIsJumpHostReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getIsJumpHostReturnException:")]
		bool GetIsJumpHost (out NSException exception);

		// -(int)getKeyboardLayoutReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getKeyboardLayoutReturnException:")]
		int GetKeyboardLayout (out NSException exception);

		// -(NSString* _Nonnull)getLoadBalanceInfoReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getLoadBalanceInfoReturnException:")]
		string GetLoadBalanceInfo (out NSException exception);

		// -(NSString* _Nonnull)getLogFileNameReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getLogFileNameReturnException:")]
		string GetLogFileName (out NSException exception);

		// -(NSString* _Nonnull)getLogFilePathReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getLogFilePathReturnException:")]
		string GetLogFilePath (out NSException exception);

		// -(NSString* _Nonnull)getPasswordReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getPasswordReturnException:")]
		string GetPassword (out NSException exception);

		// -(unsigned int)getPortReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getPortReturnException:")]
		uint GetPort (out NSException exception);

		// -(NSString* _Nonnull)getPreConnectionBlobReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getPreConnectionBlobReturnException:")]
		string GetPreConnectionBlob (out NSException exception);

		// -(BOOL)getRedirectAllDrivesReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getRedirectAllDrivesReturnException:")]
		bool GetRedirectAllDrives (out NSException exception);

		// -(int)getRedirectAudioReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getRedirectAudioReturnException:")]
		int GetRedirectAudio (out NSException exception);

		// -(BOOL)getRedirectCaptureReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getRedirectCaptureReturnException:")]
		bool GetRedirectCapture (out NSException exception);

		// -(BOOL)getRedirectClipboardReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getRedirectClipboardReturnException:")]
		bool GetRedirectClipboard (out NSException exception);

		// -(BOOL)getRedirectHomeDriveReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getRedirectHomeDriveReturnException:")]
		bool GetRedirectHomeDrive (out NSException exception);

		// -(BOOL)getRedirectPrintersReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getRedirectPrintersReturnException:")]
		bool GetRedirectPrinters (out NSException exception);

		// -(BOOL)getRedirectSmartcardsReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getRedirectSmartcardsReturnException:")]
		bool GetRedirectSmartcards (out NSException exception);

		// -(BOOL)getRestrictedAdminModeReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getRestrictedAdminModeReturnException:")]
		bool GetRestrictedAdminMode (out NSException exception);

		// -(NSString* _Nonnull)getShellWorkingDirectoryReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getShellWorkingDirectoryReturnException:")]
		string GetShellWorkingDirectory (out NSException exception);

		// -(BOOL)getSmartSizingReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getSmartSizingReturnException:")]
		bool GetSmartSizing (out NSException exception);

		// -(BOOL)getUseNLAReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getUseNLAReturnException:")]
		bool GetUseNLA (out NSException exception);

		// -(BOOL)getUseTLSReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getUseTLSReturnException:")]
		bool GetUseTLS (out NSException exception);

		// -(NSString* _Nonnull)getUsernameReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getUsernameReturnException:")]
		string GetUsername (out NSException exception);

		// -(int)getWidthReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("getWidthReturnException:")]
		int GetWidth (out NSException exception);

		// -(void)sendClipboardWithText:(NSString* _Nullable)text withLength:(int)length returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("sendClipboardWithText:withLength:returnException:")]
		void SendClipboard ([NullAllowed] string text, int length, out NSException exception);

		// -(void)sendKeyboardInputWithKeyFlags:(int)keyFlags withScancode:(unsigned int)scancode returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("sendKeyboardInputWithKeyFlags:withScancode:returnException:")]
		void SendKeyboardInput (int keyFlags, uint scancode, out NSException exception);

		// -(void)sendMouseInputWithFlags:(int)flags withX:(int)x withY:(int)y returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("sendMouseInputWithFlags:withX:withY:returnException:")]
		void SendMouseInput (int flags, int x, int y, out NSException exception);

		// -(void)sendOnVirtualChannelWithChannelName:(NSString* _Nonnull)channelName withData:(NSString* _Nonnull)data returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("sendOnVirtualChannelWithChannelName:withData:returnException:")]
		void SendOnVirtualChannel (string channelName, string data, out NSException exception);

		// -(void)sendUnicodeKeyboardInputWithUnicode:(unichar)unicode returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("sendUnicodeKeyboardInputWithUnicode:returnException:")]
		void SendUnicodeKeyboardInput (char unicode, out NSException exception);

		// -(void)setAllowDesktopComposition:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setAllowDesktopComposition:returnException:")]
		void SetAllowDesktopComposition (bool value, out NSException exception);

		// -(void)setAllowFontSmoothing:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setAllowFontSmoothing:returnException:")]
		void SetAllowFontSmoothing (bool value, out NSException exception);

		// -(void)setAlternateShell:(NSString* _Nonnull)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setAlternateShell:returnException:")]
		void SetAlternateShell (string value, out NSException exception);

		// -(void)setBitmapCacheEnabled:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setBitmapCacheEnabled:returnException:")]
		void SetBitmapCacheEnabled (bool value, out NSException exception);

		// -(void)setCodecLevel:(int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setCodecLevel:returnException:")]
		void SetCodecLevel (int value, out NSException exception);

		// -(void)setColorDepth:(int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setColorDepth:returnException:")]
		void SetColorDepth (int value, out NSException exception);

		// -(void)setConsoleMode:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setConsoleMode:returnException:")]
		void SetConsoleMode (bool value, out NSException exception);

		// -(void)setDesktopScaleFactor:(int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setDesktopScaleFactor:returnException:")]
		void SetDesktopScaleFactor (int value, out NSException exception);

		// -(void)setDeviceScaleFactor:(int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setDeviceScaleFactor:returnException:")]
		void SetDeviceScaleFactor (int value, out NSException exception);

		// -(void)setDisableFullWindowDrag:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setDisableFullWindowDrag:returnException:")]
		void SetDisableFullWindowDrag (bool value, out NSException exception);

		// -(void)setDisableMenuAnims:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setDisableMenuAnims:returnException:")]
		void SetDisableMenuAnims (bool value, out NSException exception);

		// -(void)setDisableThemes:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setDisableThemes:returnException:")]
		void SetDisableThemes (bool value, out NSException exception);

		// -(void)setDisableWallpaper:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setDisableWallpaper:returnException:")]
		void SetDisableWallpaper (bool value, out NSException exception);

		// -(void)setDomain:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setDomain:returnException:")]
		void SetDomain ([NullAllowed] string value, out NSException exception);

		// -(void)setGatewayBypassLocal:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setGatewayBypassLocal:returnException:")]
		void SetGatewayBypassLocal (bool value, out NSException exception);

		// -(void)setGatewayDomain:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setGatewayDomain:returnException:")]
		void SetGatewayDomain ([NullAllowed] string value, out NSException exception);

		// -(void)setGatewayHostname:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setGatewayHostname:returnException:")]
		void SetGatewayHostname ([NullAllowed] string value, out NSException exception);

		// -(void)setGatewayPassword:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setGatewayPassword:returnException:")]
		void SetGatewayPassword ([NullAllowed] string value, out NSException exception);

		// -(void)setGatewayPort:(unsigned int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setGatewayPort:returnException:")]
		void SetGatewayPort (uint value, out NSException exception);

		// -(void)setGatewayUsername:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setGatewayUsername:returnException:")]
		void SetGatewayUsername ([NullAllowed] string value, out NSException exception);

		// -(void)setHeight:(int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setHeight:returnException:")]
		void SetHeight (int value, out NSException exception);

		// -(void)setHost:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setHost:returnException:")]
		void SetHost ([NullAllowed] string value, out NSException exception);

		// -(void)setIsJumpHost:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setIsJumpHost:returnException:")]
		void SetIsJumpHost (bool value, out NSException exception);

		// -(void)setKeyboardLayout:(int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setKeyboardLayout:returnException:")]
		void SetKeyboardLayout (int value, out NSException exception);

		// -(void)setLoadBalanceInfo:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setLoadBalanceInfo:returnException:")]
		void SetLoadBalanceInfo ([NullAllowed] string value, out NSException exception);

		// -(void)setLogFileName:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setLogFileName:returnException:")]
		void SetLogFileName ([NullAllowed] string value, out NSException exception);

		// -(void)setLogFilePath:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setLogFilePath:returnException:")]
		void SetLogFilePath ([NullAllowed] string value, out NSException exception);

		// -(void)setPassword:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setPassword:returnException:")]
		void SetPassword ([NullAllowed] string value, out NSException exception);

		// -(void)setPort:(unsigned int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setPort:returnException:")]
		void SetPort (uint value, out NSException exception);

		// -(void)setPreConnectionBlob:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setPreConnectionBlob:returnException:")]
		void SetPreConnectionBlob ([NullAllowed] string value, out NSException exception);

		// -(void)setRedirectAllDrives:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setRedirectAllDrives:returnException:")]
		void SetRedirectAllDrives (bool value, out NSException exception);

		// -(void)setRedirectAudio:(int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setRedirectAudio:returnException:")]
		void SetRedirectAudio (int value, out NSException exception);

		// -(void)setRedirectCapture:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setRedirectCapture:returnException:")]
		void SetRedirectCapture (bool value, out NSException exception);

		// -(void)setRedirectClipboard:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setRedirectClipboard:returnException:")]
		void SetRedirectClipboard (bool value, out NSException exception);

		// -(void)setRedirectHomeDrive:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setRedirectHomeDrive:returnException:")]
		void SetRedirectHomeDrive (bool value, out NSException exception);

		// -(void)setRedirectPrinters:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setRedirectPrinters:returnException:")]
		void SetRedirectPrinters (bool value, out NSException exception);

		// -(void)setRedirectSmartcards:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setRedirectSmartcards:returnException:")]
		void SetRedirectSmartcards (bool value, out NSException exception);

		// -(void)setRestrictedAdminMode:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setRestrictedAdminMode:returnException:")]
		void SetRestrictedAdminMode (bool value, out NSException exception);

		// -(void)setShellWorkingDirectory:(NSString* _Nonnull)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setShellWorkingDirectory:returnException:")]
		void SetShellWorkingDirectory (string value, out NSException exception);

		// -(void)setSmartSizing:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setSmartSizing:returnException:")]
		void SetSmartSizing (bool value, out NSException exception);

		// -(void)setUseNLA:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setUseNLA:returnException:")]
		void SetUseNLA (bool value, out NSException exception);

		// -(void)setUseTLS:(BOOL)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setUseTLS:returnException:")]
		void SetUseTLS (bool value, out NSException exception);

		// -(void)setUsername:(NSString* _Nullable)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setUsername:returnException:")]
		void SetUsername ([NullAllowed] string value, out NSException exception);

		// -(void)setWidth:(int)value returnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("setWidth:returnException:")]
		void SetWidth (int value, out NSException exception);

		// -(void)startUpdateProcessReturnException:(NSException* _Nullable * _Nullable)exception;
		[Export ("startUpdateProcessReturnException:")]
		void StartUpdateProcess (out NSException exception);
	}
}
