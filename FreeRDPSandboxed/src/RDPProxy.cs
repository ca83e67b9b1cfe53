/*
 * Wraps one RDP session so a parent process can configure and drive it through Objective-C
 * exported properties and selectors, while session events travel the other way through the
 * rdmProxy object. Property getters read straight from the session, and setters write to it
 * between will/did change notifications. Most exported methods forward their arguments unchanged.
 * Cursor images are the only data this class keeps state for. Each new cursor is copied into a
 * shared memory buffer named after its id and held in a dictionary until the session frees it. At
 * that point the buffer is disposed and the original image pointer is handed back to the session.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Foundation;
using Daldevel.FreeRDP.Wrapper;
using Daldevel.RemoteConnections;

namespace FreeRDPSandboxed
{
	/// <summary>
	/// Bridges the session to the parent: exported members let the parent drive the session, and
	/// session callbacks are relayed back to the parent.
	/// </summary>
	public class RDPProxy : NSObject, IRDPProxy
	{
		/// <summary>
		/// Every exported property and method reads from or forwards to this session; the proxy
		/// keeps no copy of any setting.
		/// </summary>
		private readonly RDPSession rdpSession;
		/// <summary>
		/// Receives every callback relayed from the session. For the authentication and certificate
		/// callbacks, its return value decides what the session is told.
		/// </summary>
		private readonly RDMProxyImplementation rdmProxy;

		/// <summary>
		/// Tracks cursors by id so their shared buffers can be released when the session frees
		/// them.
		/// </summary>
		private readonly Dictionary<uint, RDPCursor> cursors = new Dictionary<uint, RDPCursor>();

		public RDPProxy (RDPSession rdpSession, RDMProxyImplementation rdmProxy)
		{
			// Both references are stored before any handler is assigned below, so a callback
			// raised during wiring already finds rdpSession and rdmProxy set.
			this.rdpSession = rdpSession;
			this.rdmProxy = rdmProxy;

			// Callbacks are wired at construction so no session event can occur before relaying is
			// in place.
			this.rdpSession.OnAuthentication = AuthenticateCallback;
			this.rdpSession.OnGatewayAuthentication = GatewayAuthenticateCallback;
			this.rdpSession.OnConnectionLost = ConnectionLostCallback;
			this.rdpSession.OnJumpMessageReceived = JumpMessageReceivedCallback;
			this.rdpSession.OnDisconnectionCompleted = DisconnectionCompletedCallback;
			this.rdpSession.OnError = OnErrorCallback;
			this.rdpSession.OnRegionUpdated = RegionUpdatedCallback;
			this.rdpSession.OnDesktopSizeChanged = DesktopSizeChangedCallback;
			// Server clipboard text arrives through this handler, while text going the other way
			// is pushed by SendClipboard.
			this.rdpSession.OnServerClipboard = ClipboardUpdateCallback;
			// Two certificate hooks are wired: one receives subject, issuer and fingerprint and
			// returns a bool, and the other receives raw data, host, port and flags and returns an
			// int.
			this.rdpSession.OnVerifyCertificate = VerifyCertificateCallback;
			this.rdpSession.OnVerifyX509Certificate = VerifyX509CertificateCallback;

			// The cursor handlers go through lambdas that cast each argument to the types the
			// local methods take. OnFreeCursor's IntPtr result is passed back through its lambda
			// to the session.
			this.rdpSession.OnNewCursor = (id, data, x, y, w, h, hotX, hotY) => OnNewCursor ((uint)id, (IntPtr)data, (int)x, (int)y, (int)w, (int)h, (int)hotX, (int)hotY);
			this.rdpSession.OnFreeCursor = id => OnFreeCursor ((uint)id);
			this.rdpSession.OnSetCursor = id => OnSetCursor ((uint)id);
			// OnDefaultCursor takes no arguments, so it is assigned as a method group without a
			// converting lambda.
			this.rdpSession.OnDefaultCursor = OnDefaultCursor;
		}

		#region RDPSession properties

		[Export ("alternateShell")]
		public string AlternateShell {
			get {
				// Each read goes to the session, so the parent always sees the session's current
				// value rather than a cached one.
				return rdpSession.AlternateShell;
			}

			// Every setter is wrapped in will/did change notifications so key-value observers on
			// the parent side see the update; the key must match the exported name.
			set {
				// The will notification must come before the write and the did notification after
				// it. Observers pair the two calls, and the key string must be exact for them to
				// match.
				this.WillChangeValue ("alternateShell");
				rdpSession.AlternateShell = value;
				this.DidChangeValue ("alternateShell");
			}
		}

		[Export ("codecLevel")]
		public int CodecLevel {
			get {
				return rdpSession.CodecLevel;
			}

			set {
				this.WillChangeValue ("codecLevel");
				rdpSession.CodecLevel = value;
				this.DidChangeValue ("codecLevel");
			}
		}

		[Export ("colorDepth")]
		public int ColorDepth {
			get {
				return rdpSession.ColorDepth;
			}

			set {
				this.WillChangeValue ("colorDepth");
				rdpSession.ColorDepth = value;
				this.DidChangeValue ("colorDepth");
			}
		}

		/// <summary>
		/// Read-only; connection state is owned by the session.
		/// </summary>
		[Export ("connected")]
		public bool Connected {
			get {
				// No setter exists and this class sends no change notification for this key, so
				// observers are not told when the session's connection state changes.
				return rdpSession.Connected;
			}
		}

		[Export ("consoleMode")]
		public bool ConsoleMode {
			get {
				return rdpSession.ConsoleMode;
			}

			set {
				this.WillChangeValue ("consoleMode");
				rdpSession.ConsoleMode = value;
				this.DidChangeValue ("consoleMode");
			}
		}

		[Export ("desktopScaleFactor")]
		public int DesktopScaleFactor {
			get {
				return rdpSession.DesktopScaleFactor;
			}

			set {
				this.WillChangeValue ("desktopScaleFactor");
				rdpSession.DesktopScaleFactor = value;
				this.DidChangeValue ("desktopScaleFactor");
			}
		}

		[Export ("deviceScaleFactor")]
		public int DeviceScaleFactor {
			get {
				return rdpSession.DeviceScaleFactor;
			}

			set {
				this.WillChangeValue ("deviceScaleFactor");
				rdpSession.DeviceScaleFactor = value;
				this.DidChangeValue ("deviceScaleFactor");
			}
		}

		[Export ("domain")]
		public string Domain {
			get {
				return rdpSession.Domain;
			}

			set {
				this.WillChangeValue ("domain");
				rdpSession.Domain = value;
				this.DidChangeValue ("domain");
			}
		}

		[Export ("gatewayBypassLocal")]
		public bool GatewayBypassLocal {
			get {
				return rdpSession.GatewayBypassLocal;
			}

			set {
				this.WillChangeValue ("gatewayBypassLocal");
				rdpSession.GatewayBypassLocal = value;
				this.DidChangeValue ("gatewayBypassLocal");
			}
		}

		[Export ("gatewayDomain")]
		public string GatewayDomain {
			get {
				return rdpSession.GatewayDomain;
			}

			set {
				this.WillChangeValue ("gatewayDomain");
				rdpSession.GatewayDomain = value;
				this.DidChangeValue ("gatewayDomain");
			}
		}

		[Export ("gatewayHostname")]
		public string GatewayHostname {
			get {
				return rdpSession.GatewayHostname;
			}

			set {
				this.WillChangeValue ("gatewayHostname");
				rdpSession.GatewayHostname = value;
				this.DidChangeValue ("gatewayHostname");
			}
		}

		[Export ("gatewayHttpTransport")]
		public bool GatewayHttpTransport {
			get {
				return rdpSession.GatewayHttpTransport;
			}

			set {
				this.WillChangeValue ("gatewayHttpTransport");
				rdpSession.GatewayHttpTransport = value;
				this.DidChangeValue ("gatewayHttpTransport");
			}
		}

		/// <summary>
		/// Secret values pass through in plain form across the process boundary.
		/// </summary>
		[Export ("gatewayPassword")]
		public string GatewayPassword {
			get {
				// The value is returned exactly as the session holds it, with no masking.
				return rdpSession.GatewayPassword;
			}

			set {
				this.WillChangeValue ("gatewayPassword");
				rdpSession.GatewayPassword = value;
				this.DidChangeValue ("gatewayPassword");
			}
		}

		[Export ("gatewayPort")]
		public uint GatewayPort {
			get {
				// Ports are unsigned here and in Port, so a negative value cannot be passed from
				// the parent side.
				return rdpSession.GatewayPort;
			}

			set {
				this.WillChangeValue ("gatewayPort");
				rdpSession.GatewayPort = value;
				this.DidChangeValue ("gatewayPort");
			}
		}

		[Export ("gatewayRPCTransport")]
		public bool GatewayRPCTransport {
			get {
				return rdpSession.GatewayRPCTransport;
			}

			set {
				this.WillChangeValue ("gatewayRPCTransport");
				rdpSession.GatewayRPCTransport = value;
				this.DidChangeValue ("gatewayRPCTransport");
			}
		}

		[Export ("gatewayUsername")]
		public string GatewayUsername {
			get {
				return rdpSession.GatewayUsername;
			}

			set {
				this.WillChangeValue ("gatewayUsername");
				rdpSession.GatewayUsername = value;
				this.DidChangeValue ("gatewayUsername");
			}
		}

		[Export ("height")]
		public int Height {
			get {
				return rdpSession.Height;
			}

			set {
				this.WillChangeValue ("height");
				// Writes go to the session's settings object, while the getter reads the session's
				// own Height property, so a read after a write returns whatever the session
				// reports.
				rdpSession.Settings.Height = value;
				this.DidChangeValue ("height");
			}
		}

		[Export ("host")]
		public string Host {
			get {
				return rdpSession.Host;
			}

			set {
				this.WillChangeValue ("host");
				rdpSession.Host = value;
				this.DidChangeValue ("host");
			}
		}

		[Export ("isJumpHost")]
		public bool IsJumpHost {
			get {
				return rdpSession.IsJumpHost;
			}

			set {
				this.WillChangeValue ("isJumpHost");
				rdpSession.IsJumpHost = value;
				this.DidChangeValue ("isJumpHost");
			}
		}

		[Export ("keyboardLayout")]
		public int KeyboardLayout {
			get {
				return rdpSession.KeyboardLayout;
			}

			set {
				this.WillChangeValue ("keyboardLayout");
				rdpSession.KeyboardLayout = value;
				this.DidChangeValue ("keyboardLayout");
			}
		}

		[Export ("logFileName")]
		public string LogFileName {
			get {
				return rdpSession.LogFileName;
			}

			set {
				this.WillChangeValue ("logFileName");
				rdpSession.LogFileName = value;
				this.DidChangeValue ("logFileName");
			}
		}

		[Export ("logFilePath")]
		public string LogFilePath {
			get {
				return rdpSession.LogFilePath;
			}

			set {
				this.WillChangeValue ("logFilePath");
				rdpSession.LogFilePath = value;
				this.DidChangeValue ("logFilePath");
			}
		}

		[Export ("useNLA")]
		public bool UseNLA {
			get {
				return rdpSession.UseNLA;
			}

			set {
				this.WillChangeValue ("useNLA");
				rdpSession.UseNLA = value;
				this.DidChangeValue ("useNLA");
			}
		}

		[Export ("useTLS")]
		public bool UseTLS {
			get {
				return rdpSession.UseTLS;
			}

			set {
				this.WillChangeValue ("useTLS");
				rdpSession.UseTLS = value;
				this.DidChangeValue ("useTLS");
			}
		}

		[Export ("password")]
		public string Password {
			get {
				// Like the gateway password, this is returned and stored exactly as given.
				return rdpSession.Password;
			}

			set {
				WillChangeValue ("password");
				rdpSession.Password = value;
				DidChangeValue ("password");
			}
		}

		[Export ("port")]
		public uint Port {
			get {
				return rdpSession.Port;
			}

			set {
				WillChangeValue ("port");
				rdpSession.Port = value;
				DidChangeValue ("port");
			}
		}

		[Export ("preConnectionBlob")]
		public string PreConnectionBlob {
			get {
				return rdpSession.PreConnectionBlob;
			}

			set {
				WillChangeValue ("preConnectionBlob");
				rdpSession.PreConnectionBlob = value;
				DidChangeValue ("preConnectionBlob");
			}
		}

		[Export ("redirectAllDrives")]
		public bool RedirectAllDrives {
			get {
				return rdpSession.RedirectAllDrives;
			}

			set {
				WillChangeValue ("redirectAllDrives");
				rdpSession.RedirectAllDrives = value;
				DidChangeValue ("redirectAllDrives");
			}
		}

		[Export ("redirectClipboard")]
		public bool RedirectClipboard {
			get {
				return rdpSession.RedirectClipboard;
			}

			set {
				WillChangeValue ("redirectClipboard");
				rdpSession.RedirectClipboard = value;
				DidChangeValue ("redirectClipboard");
			}
		}

		[Export ("redirectHomeDrive")]
		public bool RedirectHomeDrive {
			get {
				return rdpSession.RedirectHomeDrive;
			}

			set {
				WillChangeValue ("redirectHomeDrive");
				rdpSession.RedirectHomeDrive = value;
				DidChangeValue ("redirectHomeDrive");
			}
		}

		[Export ("redirectAudio")]
		public int RedirectAudio {
			get {
				// Unlike the other redirect switches, this is an integer passed to the session
				// unchanged; the session defines what each value means.
				return rdpSession.RedirectAudio;
			}

			set {
				WillChangeValue ("redirectAudio");
				rdpSession.RedirectAudio = value;
				DidChangeValue ("redirectAudio");
			}
		}

		[Export ("redirectCapture")]
		public bool RedirectCapture {
			get {
				return rdpSession.RedirectCapture;
			}

			set {
				WillChangeValue ("redirectCapture");
				rdpSession.RedirectCapture = value;
				DidChangeValue ("redirectCapture");
			}
		}

		[Export ("redirectPrinters")]
		public bool RedirectPrinters {
			get {
				return rdpSession.RedirectPrinters;
			}

			set {
				WillChangeValue ("redirectPrinters");
				rdpSession.RedirectPrinters = value;
				DidChangeValue ("redirectPrinters");
			}
		}

		[Export ("redirectSmartcards")]
		public bool RedirectSmartcards {
			get {
				return rdpSession.RedirectSmartcards;
			}

			set {
				WillChangeValue ("redirectSmartcards");
				rdpSession.RedirectSmartcards = value;
				DidChangeValue ("redirectSmartcards");
			}
		}

		[Export ("restrictedAdminMode")]
		public bool RestrictedAdminMode {
			get {
				return rdpSession.RestrictedAdminMode;
			}
			set {
				WillChangeValue ("restrictedAdminMode");
				rdpSession.RestrictedAdminMode = value;
				DidChangeValue ("restrictedAdminMode");
			}
		}

		[Export ("shellWorkingDirectory")]
		public string ShellWorkingDirectory {
			get {
				return rdpSession.ShellWorkingDirectory;
			}

			set {
				WillChangeValue ("shellWorkingDirectory");
				rdpSession.ShellWorkingDirectory = value;
				DidChangeValue ("shellWorkingDirectory");
			}
		}

		[Export ("smartSizing")]
		public bool SmartSizing {
			get {
				return rdpSession.SmartSizing;
			}

			set {
				WillChangeValue ("smartSizing");
				rdpSession.SmartSizing = value;
				DidChangeValue ("smartSizing");
			}
		}

		[Export ("username")]
		public string Username {
			get {
				return rdpSession.Username;
			}

			set {
				WillChangeValue ("username");
				rdpSession.Username = value;
				DidChangeValue ("username");
			}
		}

		[Export ("width")]
		public int Width {
			get {
				return rdpSession.Width;
			}

			set {
				WillChangeValue ("width");
				// As with Height, the write targets the session's settings object while the getter
				// reads the session's Width property.
				rdpSession.Settings.Width = value;
				DidChangeValue ("width");
			}
		}

		[Export ("loadBalanceInfo")]
		public string LoadBalanceInfo {
			get {
				return rdpSession.LoadBalanceInfo;
			}

			set {
				WillChangeValue ("loadBalanceInfo");
				rdpSession.LoadBalanceInfo = value;
				DidChangeValue ("loadBalanceInfo");
			}
		}

		[Export ("disableWallpaper")]
		public bool DisableWallpaper {
			get {
				return rdpSession.DisableWallpaper;
			}

			set {
				WillChangeValue ("disableWallpaper");
				rdpSession.DisableWallpaper = value;
				DidChangeValue ("disableWallpaper");
			}
		}

		[Export ("allowFontSmoothing")]
		public bool AllowFontSmoothing {
			get {
				return rdpSession.AllowFontSmoothing;
			}

			set {
				WillChangeValue ("allowFontSmoothing");
				rdpSession.AllowFontSmoothing = value;
				DidChangeValue ("allowFontSmoothing");
			}
		}

		[Export ("allowDesktopComposition")]
		public bool AllowDesktopComposition {
			get {
				return rdpSession.AllowDesktopComposition;
			}

			set {
				WillChangeValue ("allowDesktopComposition");
				rdpSession.AllowDesktopComposition = value;
				DidChangeValue ("allowDesktopComposition");
			}
		}

		[Export ("bitmapCacheEnabled")]
		public bool BitmapCacheEnabled {
			get {
				return rdpSession.BitmapCacheEnabled;
			}

			set {
				WillChangeValue ("bitmapCacheEnabled");
				rdpSession.BitmapCacheEnabled = value;
				DidChangeValue ("bitmapCacheEnabled");
			}
		}

		[Export ("disableFullWindowDrag")]
		public bool DisableFullWindowDrag {
			get {
				return rdpSession.DisableFullWindowDrag;
			}

			set {
				WillChangeValue ("disableFullWindowDrag");
				rdpSession.DisableFullWindowDrag = value;
				DidChangeValue ("disableFullWindowDrag");
			}
		}

		[Export ("disableMenuAnims")]
		public bool DisableMenuAnims {
			get {
				return rdpSession.DisableMenuAnims;
			}

			set {
				WillChangeValue ("disableMenuAnims");
				rdpSession.DisableMenuAnims = value;
				DidChangeValue ("disableMenuAnims");
			}
		}

		[Export ("disableThemes")]
		public bool DisableThemes {
			get {
				return rdpSession.DisableThemes;
			}

			set {
				WillChangeValue ("disableThemes");
				rdpSession.DisableThemes = value;
				DidChangeValue ("disableThemes");
			}
		}

		#endregion

		#region RDPSession methods

		/// <summary>
		/// Each selector's colon-separated parts line up with the C# parameters in order, here name
		/// first and path second.
		/// </summary>
		[Export ("addRedirectedDriveWithName:withPath:")]
		public void AddRedirectedDrive (string name, string path)
		{
			rdpSession.AddRedirectedDrive (name, path);
		}

		/// <summary>
		/// Returns the session's status code unchanged; its meaning is defined by the session.
		/// </summary>
		[Export ("connect")]
		public int Connect ()
		{
			// The session's result is cast to int so it can cross the export boundary as a plain
			// integer.
			return (int)rdpSession.Connect ();
		}

		[Export ("disconnect")]
		public void Disconnect ()
		{
			rdpSession.Disconnect ();
		}

		[Export ("getErrorInfoString:")]
		public string GetErrorInfoString (int code)
		{
			// The code is passed to the session unchecked, so any int the parent sends reaches the
			// session as is.
			return rdpSession.GetErrorInfoString (code);
		}

		/// <summary>
		/// The length is passed through as given and is not checked against the text.
		/// </summary>
		[Export ("sendClipboardWithText:withLength:")]
		public void SendClipboard (string text, int length)
		{
			rdpSession.SendClipboard (text, length);
		}

		[Export ("sendKeyboardInputWithKeyFlags:withScancode:")]
		public void SendKeyboardInput (int keyFlags, uint scancode)
		{
			// Flags come before the scancode, matching the order of the parts in the exported
			// selector.
			rdpSession.SendKeyboardInput (keyFlags, scancode);
		}

		[Export ("sendMouseInputWithFlags:withX:withY:")]
		public void SendMouseInput (int flags, int x, int y)
		{
			rdpSession.SendMouseInput (flags, x, y);
		}

		[Export ("sendOnVirtualChannelWithChannelName:withData:")]
		public void SendOnVirtualChannel (string channelName, string data)
		{
			// The channel name and data are forwarded as strings; JumpMessageReceivedCallback
			// relays messages in the other direction with the same pair of arguments.
			rdpSession.SendOnVirtualChannel (channelName, data);
		}

		[Export ("sendUnicodeKeyboardInputWithUnicode:")]
		public void SendUnicodeKeyboardInput (char unicode)
		{
			// Sends a single UTF-16 char, so a character outside the basic plane cannot be sent in
			// one call.
			rdpSession.SendUnicodeKeyboardInput (unicode);
		}

		[Export ("startUpdateProcess")]
		public void StartUpdateProcess ()
		{
			// Forwarded without arguments or result; any failure inside the session is not
			// reported through this method.
			rdpSession.StartUpdateProcess ();
		}

		#endregion

		#region RDPSession Callbacks

		/// <summary>
		/// Credentials are passed by reference so the parent can fill in or replace them before the
		/// session continues.
		/// </summary>
		bool AuthenticateCallback (ref string username, ref string password, ref string domain)
		{
			return rdmProxy.OnAuthentication (ref username, ref password, ref domain);
		}

		bool GatewayAuthenticateCallback (ref string username, ref string password, ref string domain)
		{
			// Works like AuthenticateCallback, but for the gateway credentials. Whatever the
			// parent writes into the three references is what the session uses.
			return rdmProxy.OnGatewayAuthentication (ref username, ref password, ref domain);
		}

		void ConnectionLostCallback ()
		{
			// Connection loss and completed disconnection are relayed as two separate calls, so
			// the parent can tell them apart.
			rdmProxy.OnConnectionLost ();
		}

		void DisconnectionCompletedCallback ()
		{
			rdmProxy.OnDisconnectionCompleted ();
		}

		void JumpMessageReceivedCallback (string channelName, string data)
		{
			// Carries the same channel-name and data pair that SendOnVirtualChannel takes in the
			// other direction.
			rdmProxy.OnJumpMessageReceived (channelName, data);
		}

		void OnErrorCallback (int code)
		{
			// The raw code is relayed; the parent can turn it into text by calling back through
			// GetErrorInfoString.
			rdmProxy.OnError (code);
		}

		void RegionUpdatedCallback (int x, int y, int width, int height)
		{
			// Only the rectangle is relayed, not its pixels.
			rdmProxy.OnRegionUpdated (x, y, width, height);
		}

		void DesktopSizeChangedCallback (int width, int height)
		{
			// Relays the new size reported by the session; the Width and Height getters read the
			// session, so they can be checked against it.
			rdmProxy.OnDesktopSizeChanged (width, height);
		}

		bool VerifyCertificateCallback (string subject, string issuer, string fingerprint)
		{
			// The parent's bool is returned straight to the session, so the parent alone decides
			// whether the certificate is accepted.
			return rdmProxy.OnVerifyCertificate (subject, issuer, fingerprint);
		}

		/// <summary>
		/// The parent's integer result is returned to the session as the verification decision.
		/// </summary>
		int VerifyX509CertificateCallback (string data, string hostname, int port, uint flags)
		{
			return rdmProxy.OnVerifyX509Certificate (data, hostname, port, flags);
		}

		void ClipboardUpdateCallback (string text)
		{
			// Relays the server's clipboard text as a string, the reverse of SendClipboard.
			rdmProxy.OnServerClipboard (text);
		}

		/// <summary>
		/// Copies the cursor image into shared memory named after the cursor id so the parent
		/// process can map it.
		/// </summary>
		void OnNewCursor (uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY)
		{
			// Four bytes per pixel; a 32x32 cursor needs 32 * 32 * 4 = 4096 bytes. Overflows for
			// very large w and h.
			int sizeBuf = w * h * 4;

			// The staging array has the same size as the shared buffer, so both copies move
			// exactly sizeBuf bytes. With w or h at zero, both copies move nothing.
			byte[] managedData = new byte[sizeBuf];

			// The shared buffer's name is the cursor id in decimal; for example, id 7 gives the
			// name "7", which the parent can derive from the id it receives.
			IMemoryBuffer buffer = SharedMemoryBuffer.NewInstanceCreate (id.ToString (), sizeBuf);

			// Staged through a managed array because the copy helpers only go between managed and
			// unmanaged memory.
			Marshal.Copy (data, managedData, 0, sizeBuf);
			// Copies the staged bytes into the shared buffer through its handle, filling it
			// completely before the parent is notified.
			Marshal.Copy (managedData, 0, buffer.Handle, sizeBuf);

			// Both the buffer and the session's original image pointer are kept, because
			// OnFreeCursor disposes the former and returns the latter.
			RDPCursor cursor = new RDPCursor {
				buffer = buffer,
				data = data
			};

			// Replaces any earlier entry with the same id without disposing its buffer.
			cursors [id] = cursor;

			// Sent after the shared buffer is filled, so the parent can read it on arrival. The
			// raw pointer is sent only as an identifying number, since it has no meaning in the
			// parent's address space.
			rdmProxy.OnNewCursor (id, data.ToInt64 (), x, y, w, h, hotX, hotY);
		}

		/// <summary>
		/// Returns the original image pointer so the session can free it, or zero for an unknown
		/// id.
		/// </summary>
		IntPtr OnFreeCursor (uint id)
		{
			// Stays zero unless the id is found, so an unknown or already-freed id hands
			// IntPtr.Zero back to the session.
			IntPtr data = IntPtr.Zero;

			// The parent is told first so it stops using the shared buffer before it is disposed.
			rdmProxy.OnFreeCursor (id);

			// The parent has already been notified at this point, even when the id is unknown and
			// nothing else happens.
			if (cursors.ContainsKey (id)) {
				RDPCursor cursor = cursors [id];

				// Disposes the shared buffer created in OnNewCursor for this id.
				cursor.buffer.Dispose ();
				data = (IntPtr)cursor.data;

				// Removing the entry means a second free for the same id finds nothing and returns
				// zero.
				cursors.Remove (id);
			}

			return data;
		}

		void OnSetCursor (uint id)
		{
			// Only the id is sent, since it also names the shared buffer the parent mapped when
			// OnNewCursor notified it.
			rdmProxy.OnSetCursor (id);
		}

		void OnDefaultCursor ()
		{
			// Carries no id, so no entry in the cursors dictionary is touched.
			rdmProxy.OnDefaultCursor ();
		}

		#endregion
	}
}
