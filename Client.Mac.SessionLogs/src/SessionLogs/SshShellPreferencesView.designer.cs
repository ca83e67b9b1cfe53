namespace SessionLogs
{
	[Foundation.Register ("SSHShellSessionTypePreferencesView")]
	public sealed class SshShellPreferencesView : GatewayViewBase
	{
		public SshShellPreferencesView(System.IntPtr handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public SshShellPreferencesView(Foundation.NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
