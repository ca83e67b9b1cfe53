namespace Daldevel.RemoteConnections
{
	/// <summary>
	/// What 049's RDPSettings holds beyond 028's, for the macOS view that keeps a session's options
	/// here before copying them onto the session: the caller's callbacks, the jump host flag, and the
	/// experience switches, which are the performance flags' bits.
	/// </summary>
	public partial class RDPSettings
	{
		public UnexpectedTerminationHandler OnUnexpectedTermination { get; set; }
		public OnError OnError { get; set; }
		public bool IsJumpHost { get; set; }

		public bool DisableMenuAnims { get => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_DISABLE_MENUANIMATIONS); set => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_DISABLE_MENUANIMATIONS, value); }
		public bool DisableFullWindowDrag { get => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_DISABLE_FULLWINDOWDRAG); set => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_DISABLE_FULLWINDOWDRAG, value); }
		public bool DisableBitmapCache { get => !BitmapPersistence; set => BitmapPersistence = !value; }
		public bool DesktopComposition { get => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_ENABLE_DESKTOP_COMPOSITION); set => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_ENABLE_DESKTOP_COMPOSITION, value); }
		public bool FontSmoothing { get => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_ENABLE_FONT_SMOOTHING); set => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_ENABLE_FONT_SMOOTHING, value); }
		public bool DisableThemes { get => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_DISABLE_THEMING); set => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_DISABLE_THEMING, value); }
		public bool DisableWallpaper { get => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_DISABLE_WALLPAPER); set => Flag(Daldevel.Rdp.Native.NativeRdp.PERF_DISABLE_WALLPAPER, value); }

		bool Flag(uint bit) => (PerformanceFlags & bit) != 0;
		void Flag(uint bit, bool on) => PerformanceFlags = on ? PerformanceFlags | bit : PerformanceFlags & ~bit;
	}
}
