namespace SessionLogs
{
	[Foundation.Register ("SshTerminalTunnelConnectionSettingsView")]
	public sealed class SshTerminalTunnelSettingsView : GatewayViewBase
	{
		public SshTerminalTunnelSettingsView(System.IntPtr handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public SshTerminalTunnelSettingsView(Foundation.NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
