/*
 * Empty view class registered with the native runtime as EditPortForwardView. Both constructors
 * only pass the handle or coder to Client.BaseView, and ReleaseDesignerOutlets releases nothing.
 */
using System;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EditPortForwardView")]
	public class EditPortForwardView : Client.BaseView
	{
		public EditPortForwardView(IntPtr handle) : base(handle)
		{

		}

		[Export("initWithCoder:")]
		public EditPortForwardView(NSCoder coder) : base(coder)
		{

		}

		void ReleaseDesignerOutlets()
		{
		}
	}

}
