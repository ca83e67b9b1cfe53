/*
 * A settings view registered under an Objective-C class name so nibs can create it; it just
 * forwards its two constructors to SettingsViewBase.
 */
namespace SessionLogs
{
	using System;

	using Foundation;
	using AppKit;

    [Register("RemoteDesktopConnectionAdvancedTabView")]
	public sealed class RemoteDesktopConnectionAdvancedTabView : SettingsViewBase
	{
		#region Constructors

		public RemoteDesktopConnectionAdvancedTabView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RemoteDesktopConnectionAdvancedTabView (NSCoder coder) : base (coder)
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
