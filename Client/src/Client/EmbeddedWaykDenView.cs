using System;
using Daldevel.Wayk;
using Foundation;

using AppKit;
using Daldevel.RemoteDesktopManager.Applications.Apple;
using Daldevel.RemoteDesktopManager.Business;
using CoreGraphics;

namespace Client
{
	/// <summary>
	/// The Register name exposes this class to the Objective-C runtime, so interface files refer to
	/// it by this name; renaming it breaks loading.
	/// </summary>
	[Register("EmbeddedWaykDenView")]
	public class EmbeddedWaykDenView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public EmbeddedWaykDenView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public EmbeddedWaykDenView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
