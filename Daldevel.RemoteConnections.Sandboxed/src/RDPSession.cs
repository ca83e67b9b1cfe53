/*
 * Wraps one native RDP client instance: the caller sets connection properties, then Connect
 * allocates a frame buffer of Width*Height*4 bytes, creates the native instance, registers it in
 * the static lookup table, pushes every setting and callback into native code and starts the
 * native connection. After Connect returns 0, StartUpdateProcess runs a high-priority thread that
 * waits on the instance and lets native code process events into the frame buffer until Disconnect
 * clears the running flag or event processing fails. The thread then disconnects and frees the
 * instance, drops the table entry, disposes the buffer and raises OnDisconnectionCompleted. Native
 * callbacks arrive with an instance pointer, look up their session in the table and forward to the
 * matching public delegate, returning false, zero or nothing when no session or handler exists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Daldevel.Rdp.Native;

namespace Daldevel.RemoteConnections
{
	public class RDPSession : Foundation.NSObject, IRDPSession
	{
		/// <summary>
		/// Delegates are held in static fields so the garbage collector keeps them alive while
		/// native code holds their function pointers; each Connect overwrites them with the same
		/// static methods, while the cursor delegates are created once and then kept.
		/// </summary>
		private static NativeRdp.AuthenticateCallback authenticateCallback;
		private static NativeRdp.ClipboardUpdateCallback clipboardUpdateCallback;
		private static NativeRdp.DesktopSizeChangedCallback desktopSizeChangedCallback;
		private static NativeRdp.ErrorCallback errorCallback;
		private static NativeRdp.ChannelReceivedDataCallback channelReceivedDataCallback;
		private static NativeRdp.AuthenticateCallback gatewayAuthenticateCallback;
		private static NativeRdp.RegionUpdatedCallback regionUpdatedCallback;
		private static NativeRdp.VerifyCertificateCallback verifyCertificateCallback;
		private static NativeRdp.VerifyX509CertificateCallback verifyX509CertificateCallback;
		private static NativeRdp.NewCursorCallback newCursorCallback;
		private static NativeRdp.FreeCursorCallback freeCursorCallback;
		private static NativeRdp.SetCursorCallback setCursorCallback;
		private static NativeRdp.DefaultCursorCallback defaultCursorCallback;
		/// <summary>
		/// Drive name to path pairs from AddRedirectedDrive; they are passed to native code only
		/// inside Connect.
		/// </summary>
		private readonly Dictionary<String, String> redirectedDrives = new Dictionary<string, string>();
		private int height;
		private bool ipcContainer;
		/// <summary>
		/// Set true by StartUpdateProcess and cleared by Disconnect; the update loop runs while it
		/// is true, and Connected reports it.
		/// </summary>
		private bool running;
		private int width;

		#region Properties

		public int CodecLevel { get; set; }
		public int ColorDepth { get; set; }
		public bool Connected { get { return running; } }
		public bool ConsoleMode { get; set; }
		public int DesktopScaleFactor { get; set; }
		public int DeviceScaleFactor { get; set; }
		public string Domain { get; set; }

		public bool GatewayBypassLocal { get; set; }
		public bool GatewayHttpTransport { get; set; } = true;
		public string GatewayDomain { get; set; }
		public string GatewayHostname { get; set; }
		public string GatewayPassword { get; set; }
		public uint GatewayPort { get; set; }
		public bool GatewayRPCTransport { get; set; } = true;
		public string GatewayUsername { get; set; }

		public int Height
		{
			get { return height; }
			set { height = value; }
		}

		public string Host { get; set; }
		public bool IsJumpHost { get; set; }
		public bool Launched { get { return true; } }
		public string LogFileName { get; set; }
		public string LogFilePath { get; set; }
		public string IPCContainderID { get; set; }

		public bool IPCContainer
		{
			get { return ipcContainer; }
			set { ipcContainer = value; }
		}

		public int KeyboardLayout { get; set; }
		public IMemoryBuffer MemoryBuffer { get; private set; }
		public bool UseNLA { get; set; }

		public bool UseTLS { get; set; }
		public OnAuthentication OnAuthentication { get; set; }
		public OnConnectionLost OnConnectionLost { get; set; }
		public OnJumpMessageReceived OnJumpMessageReceived { get; set; }
		public OnUnexpectedTermination OnUnexpectedTermination { get; set; }
		public OnDesktopSizeChanged OnDesktopSizeChanged { get; set; }
		public OnDisconnectionCompleted OnDisconnectionCompleted { get; set; }
		public OnError OnError { get; set; }
		public OnAuthentication OnGatewayAuthentication { get; set; }
		public OnRegionUpdated OnRegionUpdated { get; set; }
		public OnServerClipboard OnServerClipboard { get; set; }
		public OnVerifyCertificate OnVerifyCertificate { get; set; }
		public OnVerifyX509Certificate OnVerifyX509Certificate { get; set; }

		public string Password { get; set; }
		public uint Port { get; set; }
		public string PreConnectionBlob { get; set; }
		public bool RedirectAllDrives { get; set; }
		public bool RedirectClipboard { get; set; }
		public bool RedirectHomeDrive { get; set; }
		public int RedirectAudio { get; set; }
		public bool RedirectCapture { get; set; }
		public bool RedirectPrinters { get; set; }
		public bool RedirectSmartcards { get; set; }

		public bool RestrictedAdminMode { get; set; }

		public string ShellWorkingDirectory { get; set; }
		public bool SmartSizing { get; set; }
		public string Username { get; set; }

		public int Width
		{
			get { return width; }
			// Odd widths are rounded up to the next even value, so 1023 is stored as 1024 and 1024
			// stays 1024; buffer sizes in Connect and on resize use the rounded width.
			set { width = value + value % 2; }
		}

		/// <summary>
		/// Native callbacks look up their session by instance pointer; entries are added in Connect
		/// and removed when the update loop ends or the native connect fails.
		/// </summary>
		private static readonly Dictionary<IntPtr, RDPSession> SessionsByContext = new Dictionary<IntPtr, RDPSession>();

		public RDPSession()

		{ }

		/// <summary>
		/// Native handle from NativeRdp.CreateInstance, zero before Connect; it is the key under
		/// which this session sits in SessionsByContext.
		/// </summary>
		private IntPtr Instance { get; set; }

		#endregion

		public OnNewCursor OnNewCursor { get; set; }
		public OnFreeCursor OnFreeCursor { get; set; }
		public OnSetCursor OnSetCursor { get; set; }
		public OnDefaultCursor OnDefaultCursor { get; set; }

		#region Methods

		public string LoadBalanceInfo { get; set; }

		public bool DisableWallpaper { get; set; }
		public bool AllowFontSmoothing { get; set; }
		public bool AllowDesktopComposition { get; set; }
		public string AlternateShell { get; set; }
		public bool BitmapCacheEnabled { get; set; }
		public bool DisableFullWindowDrag { get; set; }
		public bool DisableMenuAnims { get; set; }
		public bool DisableThemes { get; set; }

		/// <summary>
		/// Duplicate names are ignored, so the first path added for a name is the one kept; drives
		/// added after Connect have no effect until the next Connect.
		/// </summary>
		public void AddRedirectedDrive(string name, string path)
		{
			if (!redirectedDrives.ContainsKey(name))
			{
				redirectedDrives.Add(name, path);
			}
		}

		/// <summary>
		/// Returns 0 on success; on a failed native connect it returns the native last error when
		/// that is nonzero, and int.MaxValue for every other failure, including buffer allocation
		/// or instance creation. It does not start event processing; the caller must call
		/// StartUpdateProcess afterwards.
		/// </summary>
		public int Connect()
		{
			// Four bytes per pixel, so 1024x768 needs 3,145,728 bytes; with IPCContainer set the
			// frame lives in shared memory named by IPCContainderID, otherwise in the process
			// heap. A zero Width or Height makes both factories return null, and Connect fails
			// with int.MaxValue.
			MemoryBuffer = ipcContainer ? SharedMemoryBuffer.NewInstanceCreate(IPCContainderID, Width * Height * 4) : UnmanagedMemoryBuffer.NewInstance(Width * Height * 4);

			if (MemoryBuffer == null)
			{
				return int.MaxValue;
			}

			if (!String.IsNullOrEmpty(LogFilePath) && !String.IsNullOrEmpty(LogFileName))
			{
				NativeRdp.SetLogOutputFile(LogFilePath, LogFileName);
			}

			Instance = NativeRdp.CreateInstance();

			if (Instance == IntPtr.Zero)
			{
				MemoryBuffer.Dispose();
				return int.MaxValue;
			}

			// The session is registered before any callback is handed to native code and before
			// the native connect, so callbacks fired during connection, such as authentication or
			// certificate checks, can already find it.
			lock (SessionsByContext)
			{
				SessionsByContext.Add(Instance, this);
			}

			NativeRdp.SetInitialBuffer(Instance, MemoryBuffer.Handle);
			NativeRdp.SetPaths(Instance, Environment.GetFolderPath(Environment.SpecialFolder.Personal));
			NativeRdp.SetConsoleMode(Instance, ConsoleMode, RestrictedAdminMode);

			if (!string.IsNullOrEmpty(LoadBalanceInfo))
			{
				NativeRdp.SetLoadBalanceInfo(Instance, LoadBalanceInfo);
			}

			NativeRdp.SetRedirectClipboard(Instance, RedirectClipboard);
			// Null strings are sent as empty strings; Width, Height and ColorDepth are cast to
			// uint.
			NativeRdp.SetConnectionInfo(Instance, Host ?? string.Empty, Username ?? string.Empty, Password ?? string.Empty, Domain ?? string.Empty, (uint) Width, (uint) Height, (uint) ColorDepth, Port, CodecLevel);
			NativeRdp.SetSecurityInfo(Instance, UseTLS, UseNLA);

			if (!String.IsNullOrEmpty(PreConnectionBlob))
			{
				NativeRdp.SetHyperVInfo(Instance, this.PreConnectionBlob);
			}

			NativeRdp.SetScaleFactor(Instance, (uint) DesktopScaleFactor, (uint) DeviceScaleFactor);

			NativeRdp.SetPerformanceFlags(Instance,
				DisableWallpaper,
				AllowFontSmoothing,
				AllowDesktopComposition,
				BitmapCacheEnabled,
				DisableFullWindowDrag,
				DisableMenuAnims,
				DisableThemes
				);

			NativeRdp.SetSmartSizing(Instance, SmartSizing);
			NativeRdp.SetKeyboardLayout(Instance, KeyboardLayout);

			NativeRdp.SetRedirectAllDrives(Instance, RedirectAllDrives);
			NativeRdp.SetRedirectHomeDrive(Instance, RedirectHomeDrive);
			NativeRdp.SetRedirectPrinters(Instance, RedirectPrinters);
			NativeRdp.SetRedirectSmartCards(Instance, RedirectSmartcards);

			NativeRdp.SetAlternateShell(Instance, AlternateShell);
			NativeRdp.SetShellWorkingDirectory(Instance, ShellWorkingDirectory);

			foreach (KeyValuePair<string, string> entry in redirectedDrives)
			{
				NativeRdp.RedirectDrive(Instance, entry.Key, entry.Value);
			}
			
			NativeRdp.SetRedirectAudio(Instance, RedirectAudio, RedirectCapture);

			// assign a callback for each event

			errorCallback = OnErrorCallback;
			authenticateCallback = OnAuthenticateCallback;
			gatewayAuthenticateCallback = OnGatewayAuthenticateCallback;
			channelReceivedDataCallback = OnChannelReceivedDataCallback;
			regionUpdatedCallback = OnRegionUpdatedCallback;
			desktopSizeChangedCallback = OnDesktopSizeChangedCallback;
			clipboardUpdateCallback = OnClipboardUpdateCallback;
			verifyCertificateCallback = OnVerifyCertificateCallback;
			verifyX509CertificateCallback = OnVerifyX509CertificateCallback;
			// The cursor delegates wrap instance methods of whichever session connects first, but
			// each handler looks up its session by the instance pointer, so they still serve
			// sessions that connect later.
			newCursorCallback = newCursorCallback ?? new NativeRdp.NewCursorCallback(OnNewCursorCallback);
			freeCursorCallback = freeCursorCallback ?? new NativeRdp.FreeCursorCallback(OnFreeCursorCallback);
			setCursorCallback = setCursorCallback ?? new NativeRdp.SetCursorCallback(OnSetCursorCallback);
			defaultCursorCallback = defaultCursorCallback ?? new NativeRdp.DefaultCursorCallback(OnDefaultCursorCallback);

			NativeRdp.SetOnRegionUpdated(Instance, regionUpdatedCallback);
			NativeRdp.SetOnDesktopSizeChanged(Instance, desktopSizeChangedCallback);
			NativeRdp.SetOnAuthenticate(Instance, authenticateCallback);
			NativeRdp.SetOnClipboardUpdate(Instance, clipboardUpdateCallback);
			NativeRdp.SetOnGatewayAuthenticate(Instance, gatewayAuthenticateCallback);
			NativeRdp.SetOnChannelReceivedData(Instance, channelReceivedDataCallback);
			NativeRdp.SetOnVerifyCertificate(Instance, verifyCertificateCallback);
			NativeRdp.SetOnVerifyX509Certificate(Instance, verifyX509CertificateCallback);
			NativeRdp.SetOnError(Instance, errorCallback);
			NativeRdp.SetOnCursorNotifications(Instance, newCursorCallback, freeCursorCallback, setCursorCallback, defaultCursorCallback);

			// Gateway settings are sent only when a gateway host name is set.
			if (!string.IsNullOrEmpty(GatewayHostname))
			{
				NativeRdp.SetGatewaySettings(Instance, GatewayHostname ?? string.Empty, GatewayPort, GatewayUsername ?? string.Empty,
					GatewayPassword ?? string.Empty, GatewayDomain ?? string.Empty, GatewayBypassLocal, GatewayHttpTransport, GatewayRPCTransport);
			}

			if (IsJumpHost)
			{
				// Opens three named virtual channels; data arriving on any channel is delivered
				// through OnJumpMessageReceived.
				NativeRdp.CreateVirtualChannels(Instance, "RDMJump,RDMCmd,RDMLog");
			}

			// The error is read before FreeInstance because GetLastError queries the instance; the
			// table entry is removed and the buffer disposed, so a later Connect starts from a
			// fresh instance and buffer.
			if (NativeRdp.Connect(Instance) <= 0)
			{
				int code = GetLastError();
				lock (SessionsByContext)
				{
					SessionsByContext.Remove(Instance);
				}
				NativeRdp.FreeInstance(Instance);
				MemoryBuffer.Dispose();

				if (code != 0)
				{
					return code;
				}

				return int.MaxValue;
			}

			return 0;
		}

		/// <summary>
		/// Forwards the cursor id, image pointer, position, size and hot spot to OnNewCursor of the
		/// session found for the native instance.
		/// </summary>
		private void OnNewCursorCallback(IntPtr instance, uint id, IntPtr data, int x, int y, int w, int h, int hotX, int hotY)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return;

			if (session.OnNewCursor != null)
			{
				session.OnNewCursor(id, data, x, y, w, h, hotX, hotY);
			}
		}

		private void OnDefaultCursorCallback(IntPtr instance)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return;

			if (session.OnDefaultCursor != null)
			{
				session.OnDefaultCursor();
			}
		}

		private void OnSetCursorCallback(IntPtr instance, uint id)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return;

			if (session.OnSetCursor != null)
			{
				session.OnSetCursor(id);
			}
		}

		/// <summary>
		/// Returns whatever OnFreeCursor returns, or IntPtr.Zero when the session or handler is
		/// missing.
		/// </summary>
		private IntPtr OnFreeCursorCallback(IntPtr instance, uint id)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return IntPtr.Zero;

			if (session.OnFreeCursor != null)
			{
				return session.OnFreeCursor(id);
			}

			return IntPtr.Zero;
		}

		public void Close()
		{
		}

		/// <summary>
		/// OnRegionUpdated is cleared first so no more region notifications reach the caller; the
		/// update thread notices the cleared flag after its current wait returns and performs the
		/// native disconnect and cleanup itself.
		/// </summary>
		public void Disconnect()
		{
			this.OnRegionUpdated = null;
			
			this.running = false;
		}

		/// <summary>
		/// The native side returns a pointer to a UTF-8 string for the error code, which is
		/// converted to a managed string.
		/// </summary>
		public string GetErrorInfoString(int code)
		{
			return System.Runtime.InteropServices.Marshal.PtrToStringUTF8(NativeRdp.GetErrorInfoString(code));
		}

		public void SendClipboard(String text, int length)
		{
			NativeRdp.SendClipboard(Instance, text, length);
		}

		public void SendKeyboardInput(int keyFlags, uint scancode)
		{
			NativeRdp.SendScanCode(Instance, keyFlags, scancode);
		}

		public void SendMouseInput(int flags, int x, int y)
		{
			NativeRdp.SendCursorEvent(Instance, x, y, flags);
		}

		public void SendOnVirtualChannel(String channelName, String data)
		{
			// The length passed is the UTF-16 byte count of data, so "abc" is sent with length 6.
			int length = System.Text.Encoding.Unicode.GetByteCount(data);
			NativeRdp.VirtualChannelWrite(Instance, channelName, data, length);
		}

		public void SendUnicodeKeyboardInput(char unicode)
		{
			// The char is sent as its UTF-16 code unit value, for example 'A' as 65.
			NativeRdp.SendUnicode(Instance, System.Convert.ToInt32(unicode));
		}

		public void SetGatewayAuthenticateCallback(NativeRdp.AuthenticateCallback callback)
		{
			// Connect assigns OnGatewayAuthenticateCallback to this same static field, so a
			// callback set here is replaced by the next Connect.
			gatewayAuthenticateCallback = callback;
		}

		/// <summary>
		/// Call only after Connect returned 0, because the loop uses Instance and MemoryBuffer. The
		/// flag is set before the thread starts, so the loop does not end at once.
		/// </summary>
		public void StartUpdateProcess()
		{
			this.running = true;

			Thread t = new Thread(() =>
			{
				this.UpdateProcess();
			});
			t.Priority = ThreadPriority.Highest;
			t.Start();
		}

		private int GetLastError()
		{
			return NativeRdp.GetLastError(Instance);
		}

		/// <summary>
		/// Returns null for a pointer that has no entry, for example after the update loop or a
		/// failed Connect removed it. The lock is needed because Connect, the update thread and
		/// native callbacks all touch the shared table.
		/// </summary>
		private static RDPSession FindSession(IntPtr instance)
		{
			lock (SessionsByContext)
			{
				RDPSession session;
				SessionsByContext.TryGetValue(instance, out session);
				return session;
			}
		}

		#endregion

		#region CallBack

		/// <summary>
		/// Returns false when no session or handler is found; otherwise the handler may rewrite the
		/// credentials through the ref parameters before native code uses them.
		/// </summary>
		private static bool OnAuthenticateCallback(IntPtr instance, ref string username, ref string password,
			ref string domain)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return false;
			bool result = (session.OnAuthentication != null && session.OnAuthentication(ref username, ref password, ref domain));
			return result;
		}

		private static void OnChannelReceivedDataCallback(IntPtr instance, string channelName, IntPtr buffer, uint size)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return;
			// size is a byte count of UTF-16 text, so it is halved to get characters: 12 bytes
			// give 6 characters.
			string data = System.Runtime.InteropServices.Marshal.PtrToStringUni(buffer, (int) size/2);

			// The handler always runs on the main thread; off it, the call is marshalled there and
			// this method returns without waiting.
			if (!Foundation.NSThread.IsMain)
			{
				session.InvokeOnMainThread(() =>
				{
					session.OnJumpMessageReceived(channelName, data);
				});
				return;
			}

			session.OnJumpMessageReceived(channelName, data);
		}

		private static void OnClipboardUpdateCallback(IntPtr instance, IntPtr buffer, int length)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return;

			if (session.OnServerClipboard == null) return;

			if (buffer == IntPtr.Zero) return;
			try
			{
				// Any exception from decoding or from the handler is caught here and not passed
				// back into native code.
				string data = System.Runtime.InteropServices.Marshal.PtrToStringAuto(buffer, length);
				session.OnServerClipboard(data);
			}
			catch
			{ }
		}

		/// <summary>
		/// Stores the new size (an odd width is rounded up to even), frees the old frame buffer and
		/// allocates one for the new size, then returns its handle so native code draws into it;
		/// 1366x768 gives 4,196,352 bytes. It returns IntPtr.Zero when no session is found.
		/// </summary>
		private static IntPtr OnDesktopSizeChangedCallback(IntPtr instance, int width, int height)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return IntPtr.Zero;

			session.Width = width;
			session.Height = height;
			session.MemoryBuffer.Dispose();

			session.MemoryBuffer = session.ipcContainer ? SharedMemoryBuffer.NewInstanceCreate(session.IPCContainderID, session.Width * session.Height * 4) : UnmanagedMemoryBuffer.NewInstance(session.Width * session.Height * 4);

			if (session.OnDesktopSizeChanged != null)
			{
				session.OnDesktopSizeChanged(width, height);
			}

			return session.MemoryBuffer.Handle;
		}

		private static void OnErrorCallback(IntPtr instance, int code)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return;

			if (session.OnError != null)
			{
				session.OnError(code);
			}
		}

		private static bool OnGatewayAuthenticateCallback(IntPtr instance, ref string username,
			ref string password, ref string domain)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return false;
			bool result = (session.OnGatewayAuthentication != null && session.OnGatewayAuthentication(ref username, ref password, ref domain));
			return result;
		}

		private static void OnRegionUpdatedCallback(IntPtr instance, int x, int y, int width, int height)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return;

			if (session.OnRegionUpdated != null)
			{
				session.OnRegionUpdated(x, y, width, height);
			}
		}

		private static bool OnVerifyCertificateCallback(IntPtr instance, string subject, string issuer,
			string fingerprint)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return false;
			bool result = (session.OnVerifyCertificate != null && session.OnVerifyCertificate(subject, issuer, fingerprint));
			return result;
		}

		private static bool OnVerifyX509CertificateCallback(IntPtr instance, IntPtr data,
			int length, string hostname, int port, uint flags)
		{
			RDPSession session = FindSession(instance);

			if (session == null) return false;

			if (session.OnVerifyX509Certificate == null)
			{
				return false;
			}

			String chainString = System.Runtime.InteropServices.Marshal.PtrToStringAuto(data, length);
			// The handler returns an int, and only the value 1 accepts the certificate chain.
			bool result = (session.OnVerifyX509Certificate(chainString, hostname, port, flags) == 1);
			return result;
		}

		/// <summary>
		/// Runs on the thread from StartUpdateProcess. Each pass waits for native events, then
		/// processes them into the current frame buffer; MemoryBuffer is read again on every pass,
		/// so a buffer replaced by a resize is picked up. A result of zero or less raises
		/// OnConnectionLost and leaves the loop.
		/// </summary>
		private void UpdateProcess()
		{
			if (SessionsByContext != null && SessionsByContext.Count > 0)
			{
				RDPSession session = FindSession(this.Instance);

				while(this.running)
				{
					NativeRdp.WaitForSingleObject(session.Instance);

					int flag = NativeRdp.CheckEventHandles(session.Instance, session.MemoryBuffer.Handle);

					if (flag <= 0)
					{
						if (OnConnectionLost != null)
						{
							OnConnectionLost();
						}

						break;
					}
				}

				// avoid disconnecting twice
				if(session.running)
					Disconnect();

				// Exceptions from native teardown are swallowed so the table entry is still
				// removed, the buffer disposed and OnDisconnectionCompleted raised.
				try
				{
					NativeRdp.Disconnect(session.Instance);
					NativeRdp.FreeInstance(session.Instance);
				}
				catch
				{

				}

				lock (SessionsByContext)
				{
					SessionsByContext.Remove(this.Instance);
				}
			}

			// Reached on every exit path, including when the table was empty and no loop ran.
			if (MemoryBuffer != null)
			{
				MemoryBuffer.Dispose();
			}

			if (OnDisconnectionCompleted != null)
			{
				OnDisconnectionCompleted();
			}
		}

		#endregion
	}
}
