/*
 * A settings tab controller exposed to Objective-C under a registered name. It adds nothing to
 * SettingsControllerBase except its constructors and a view accessor cast to
 * RemoteDesktopConnectionAdvancedTabView.
 */
namespace SessionLogs
{
	using System;

	using Foundation;
	using AppKit;

    [Register("RemoteDesktopConnectionAdvancedTabViewController")]
	public sealed class AdvancedTabViewController : SettingsControllerBase
	{
		#region Constructors

		public AdvancedTabViewController(nint handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AdvancedTabViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Hands the base class a string from localized table entry 2005 and the main bundle.
		/// </summary>
		public AdvancedTabViewController(ControllerContext main) : 
			base(main, LocalizedStrings.GetLocalizedString(2005), NSBundle.MainBundle)
		{
		}

		#endregion

		#region Methods

		private void ReleaseDesignerOutlets()
		{
		}

		#endregion

		#region Properties

		public SessionLogs.RemoteDesktopConnectionAdvancedTabView TypedView
		{
			get
			{
				// The cast goes through object, so a base view of another type fails here with
				// InvalidCastException.
				return (SessionLogs.RemoteDesktopConnectionAdvancedTabView)(object)base.TypedView;
			}
		}

		#endregion
	}
}
