/*
 * Defines the AppKit view registered for the type-availability settings screen. It only forwards
 * the native-handle and decoder constructors to BaseView and adds nothing else.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
namespace Daldevel.RemoteDesktopManager
{
	[Register("DataSourceSettingsTypeAvailabilityView")]
	public class DataSourceSettingsTypeAvailabilityView : BaseView
	{
		#region Constructors
		// Called when created from unmanaged code
		public DataSourceSettingsTypeAvailabilityView(IntPtr handle) : base(handle)
		{
		}
		
		[Export("initWithCoder:")]
		public DataSourceSettingsTypeAvailabilityView(NSCoder coder) : base(coder)
		{
		}


		#endregion

		void ReleaseDesignerOutlets()
		{
		}
	}
}
