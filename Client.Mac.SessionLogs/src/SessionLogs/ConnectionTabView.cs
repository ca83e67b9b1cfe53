/*
 * A settings view registered under an Objective-C class name so a nib can create it. It only
 * forwards the native-handle and coder constructors to SettingsViewBase.
 */
namespace SessionLogs
{
	using System;

	using Foundation;
	using AppKit;

    [Register("RemoteDesktopConnectionConnectionTabView")]
	public sealed class ConnectionTabView : SettingsViewBase
	{
		#region Constructors

		public ConnectionTabView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ConnectionTabView (NSCoder coder) : base (coder)
		{
		}

		#endregion
		#region Methods

		private void ReleaseDesignerOutlets()
		{
		}

		#endregion
	}
}
