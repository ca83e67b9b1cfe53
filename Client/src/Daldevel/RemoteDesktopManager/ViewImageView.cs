/*
 * Declares an AppKit view registered with the Objective-C runtime that adds nothing to its base
 * view beyond the two constructors.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.Mac.Assets;

namespace Daldevel.RemoteDesktopManager {
	[Register("ViewImageView")]
	public partial class ViewImageView : Client.BaseView {

		public ViewImageView(IntPtr handle)
			: base(handle) {
		}

		/// <summary>
		/// Called when the view is decoded from a nib archive.
		/// </summary>
		[Export("initWithCoder:")]
		public ViewImageView(NSCoder coder)
			: base(coder) {
		}

	}
}
