/*
 * Declares an AppKit view registered with the Objective-C runtime; its two constructors hand a
 * native handle or an archive straight to the base view.
 */
using System;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.Mac.Assets;

namespace Daldevel.RemoteDesktopManager {
	[Register("CredentialOverrideTabView")]
	public partial class CredentialOverrideTabView : Client.BaseView {

		/// <summary>
		/// Used by the runtime to wrap an existing native object.
		/// </summary>
		public CredentialOverrideTabView(IntPtr handle)
			: base(handle) {
		}

		[Export("initWithCoder:")]
		public CredentialOverrideTabView(NSCoder coder)
			: base(coder) {
		}


		void SetTabItemsInError() {
		}



	}
}
