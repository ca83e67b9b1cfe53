using System.Runtime.InteropServices;
using Daldevel.Rdp.Native;

namespace Daldevel.RemoteConnections
{
	/// <summary>
	/// What 049's RDPSession holds beyond 028's, for the sandboxed helper (FreeRDPSandboxed) that drives
	/// a session property by property: the settings as session properties (kept in the session's
	/// RDPSettings, which Connect reads), the frame buffer in shared memory named by IPCContainderID, and
	/// the jump host's virtual channels.
	/// </summary>
	public partial class RDPSession
	{
		public bool IsJumpHost { get; set; }
		public bool IPCContainer { get; set; }
		public string IPCContainderID { get; set; }
		public OnJumpMessageReceived OnJumpMessageReceived { get; set; }

		/// <summary>
		/// An in-process session has no helper to lose: kept for the interface, never raised.
		/// </summary>
		public UnexpectedTerminationHandler OnUnexpectedTermination { get; set; }

		/// <summary>
		/// The settings Connect reads; the requested Width and Height are set here, while the
		/// session's own Width and Height are the size in use.
		/// </summary>
		public RDPSettings Settings => settings;

		public string AlternateShell { get => settings.AlternateShell; set => settings.AlternateShell = value; }
		public int CodecLevel { get => settings.CodecLevel; set => settings.CodecLevel = value; }
		public int ColorDepth { get => settings.ColorDepth; set => settings.ColorDepth = value; }
		public bool ConsoleMode { get => settings.ConsoleMode; set => settings.ConsoleMode = value; }
		public int DesktopScaleFactor { get => settings.DesktopScaleFactor; set => settings.DesktopScaleFactor = value; }
		public int DeviceScaleFactor { get => settings.DeviceScaleFactor; set => settings.DeviceScaleFactor = value; }
		public string Domain { get => settings.Domain; set => settings.Domain = value; }
		public bool GatewayBypassLocal { get => settings.GatewayBypassLocal; set => settings.GatewayBypassLocal = value; }
		public string GatewayDomain { get => settings.GatewayDomain; set => settings.GatewayDomain = value; }
		public string GatewayHostname { get => settings.GatewayHostname; set => settings.GatewayHostname = value; }
		public bool GatewayHttpTransport { get => settings.GatewayHttpTransport; set => settings.GatewayHttpTransport = value; }
		public string GatewayPassword { get => settings.GatewayPassword; set => settings.GatewayPassword = value; }
		public uint GatewayPort { get => settings.GatewayPort; set => settings.GatewayPort = value; }
		public bool GatewayRPCTransport { get => settings.GatewayRPCTransport; set => settings.GatewayRPCTransport = value; }
		public string GatewayUsername { get => settings.GatewayUsername; set => settings.GatewayUsername = value; }
		public string Host { get => settings.Host; set => settings.Host = value; }
		public int KeyboardLayout { get => (int)settings.KeyboardLayout; set => settings.KeyboardLayout = (uint)value; }
		public string LoadBalanceInfo { get => settings.LoadBalanceInfo; set => settings.LoadBalanceInfo = value; }
		public string LogFileName { get => settings.LogFileName; set => settings.LogFileName = value; }
		public string LogFilePath { get => settings.LogFilePath; set => settings.LogFilePath = value; }
		public bool UseNLA { get => settings.UseNLA; set => settings.UseNLA = value; }
		public bool UseTLS { get => settings.UseTLS; set => settings.UseTLS = value; }
		public string Password { get => settings.Password; set => settings.Password = value; }
		public uint Port { get => settings.Port; set => settings.Port = value; }
		public string PreConnectionBlob { get => settings.PreConnectionBlob; set => settings.PreConnectionBlob = value; }
		public bool RedirectAllDrives { get => settings.RedirectAllDrives; set => settings.RedirectAllDrives = value; }
		public bool RedirectClipboard { get => settings.RedirectClipboard; set => settings.RedirectClipboard = value; }
		public bool RedirectHomeDrive { get => settings.RedirectHomeDrive; set => settings.RedirectHomeDrive = value; }
		public int RedirectAudio { get => settings.RedirectAudio; set => settings.RedirectAudio = value; }
		public bool RedirectCapture { get => settings.RedirectCapture; set => settings.RedirectCapture = value; }
		public bool RedirectPrinters { get => settings.RedirectPrinters; set => settings.RedirectPrinters = value; }
		public bool RedirectSmartcards { get => settings.RedirectSmartcards; set => settings.RedirectSmartcards = value; }
		public bool RestrictedAdminMode { get => settings.RestrictedAdminMode; set => settings.RestrictedAdminMode = value; }
		public string ShellWorkingDirectory { get => settings.ShellWorkingDirectory; set => settings.ShellWorkingDirectory = value; }
		public bool SmartSizing { get => settings.SmartSizing; set => settings.SmartSizing = value; }
		public string Username { get => settings.Username; set => settings.Username = value; }
		public bool BitmapCacheEnabled { get => settings.BitmapPersistence; set => settings.BitmapPersistence = value; }

		// The experience switches are the performance flags' bits.
		public bool DisableWallpaper { get => Flag(NativeRdp.PERF_DISABLE_WALLPAPER); set => Flag(NativeRdp.PERF_DISABLE_WALLPAPER, value); }
		public bool DisableFullWindowDrag { get => Flag(NativeRdp.PERF_DISABLE_FULLWINDOWDRAG); set => Flag(NativeRdp.PERF_DISABLE_FULLWINDOWDRAG, value); }
		public bool DisableMenuAnims { get => Flag(NativeRdp.PERF_DISABLE_MENUANIMATIONS); set => Flag(NativeRdp.PERF_DISABLE_MENUANIMATIONS, value); }
		public bool DisableThemes { get => Flag(NativeRdp.PERF_DISABLE_THEMING); set => Flag(NativeRdp.PERF_DISABLE_THEMING, value); }
		public bool AllowFontSmoothing { get => Flag(NativeRdp.PERF_ENABLE_FONT_SMOOTHING); set => Flag(NativeRdp.PERF_ENABLE_FONT_SMOOTHING, value); }
		public bool AllowDesktopComposition { get => Flag(NativeRdp.PERF_ENABLE_DESKTOP_COMPOSITION); set => Flag(NativeRdp.PERF_ENABLE_DESKTOP_COMPOSITION, value); }

		bool Flag(uint bit) => (settings.PerformanceFlags & bit) != 0;
		void Flag(uint bit, bool on) => settings.PerformanceFlags = on ? settings.PerformanceFlags | bit : settings.PerformanceFlags & ~bit;

		/// <summary>
		/// The text's own length is sent; length is the caller's count of it.
		/// </summary>
		public void SendClipboard(string text, int length) => SendClipboard(text);

		/// <summary>
		/// Data goes as UTF-16, its length in bytes.
		/// </summary>
		public void SendOnVirtualChannel(string channelName, string data)
		{
			NativeRdp.VirtualChannelWrite(Rdp.Handle, channelName, data, System.Text.Encoding.Unicode.GetByteCount(data));
		}

		/// <summary>
		/// The frame buffer: in shared memory under IPCContainderID when the session serves another
		/// process, else in this process's memory.
		/// </summary>
		IMemoryBuffer NewFrameBuffer(int size) => IPCContainer ? SharedMemoryBuffer.NewInstanceCreate(IPCContainderID, size) : UnmanagedMemoryBuffer.NewInstance(size);

		/// <summary>
		/// A jump host gets the jump, command and log channels before connecting.
		/// </summary>
		void OpenJumpChannels()
		{
			if (!IsJumpHost)
				return;
			NativeRdp.CreateVirtualChannels(Rdp.Handle, "RDMJump,RDMCmd,RDMLog");
			Rdp.OnChannelReceivedData += OnChannelReceivedDataCallback;
		}

		/// <summary>
		/// The size is in bytes of UTF-16 text; the handler runs on the main thread.
		/// </summary>
		void OnChannelReceivedDataCallback(string channelName, IntPtr buffer, uint size)
		{
			string data = Marshal.PtrToStringUni(buffer, (int)size / 2);
			InvokeOnMainThread(() => OnJumpMessageReceived?.Invoke(channelName, data));
		}
	}
}
