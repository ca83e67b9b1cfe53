/*
 * A settings view registered under an Objective-C class name for nib loading; it only forwards its
 * two constructors to SettingsViewBase.
 */
namespace SessionLogs
{
	using System;

	using Foundation;
	using AppKit;

    [Register("RemoteDesktopConnectionDisplayTabView")]
	public sealed class DisplayTabView : SettingsViewBase
	{
		#region Constructors

		public DisplayTabView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public DisplayTabView (NSCoder coder) : base (coder)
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
