/*
 * Registers a named Objective-C view class, so the multi-vault search field nib can create it
 * through either constructor.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("MultiVaultsearchFieldView")]
	public class MultiVaultsearchFieldView : BaseView
	{
		public MultiVaultsearchFieldView(IntPtr handle) : base(handle)
        {

		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public MultiVaultsearchFieldView(NSCoder coder) : base(coder)
		{

		}
	}
}
