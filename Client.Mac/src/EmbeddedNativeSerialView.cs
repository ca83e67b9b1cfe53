/*
 * View class registered with the Objective-C runtime; its constructors only pass the native handle
 * or the archive coder to BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("EmbeddedNativeSerialView")]
	public class EmbeddedNativeSerialView : BaseView
	{
		#region Constructors

		public EmbeddedNativeSerialView(IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public EmbeddedNativeSerialView(NSCoder coder) : base (coder)
		{
		}

		#endregion
	}
}
