/*
 * A settings view registered as RemoteDesktopConnectionResourcesTabView for nib loading; it only
 * forwards its two constructors to SettingsViewBase.
 */
namespace SessionLogs
{
	using System;

	using Foundation;
	using AppKit;

	[Register("RemoteDesktopConnectionResourcesTabView")]
	public sealed class ResourcesTabView : SettingsViewBase
	{
		#region Constructors

		public ResourcesTabView(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ResourcesTabView (NSCoder coder) : base (coder)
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
