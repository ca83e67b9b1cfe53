/*
 * Declares a view registered with the Objective-C runtime that adds nothing to BaseView; its
 * constructors let native code and nib loading create it.
 */
using System;
using Foundation;
using AppKit;
using Core.Interop;

namespace Daldevel.RemoteDesktopManager
{
	#region SelectSessionView
	[Register(nameof(SelectSessionView))]
	public class SelectSessionView : BaseView
	{
		#region Constructors
		public SelectSessionView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectSessionView(NSCoder coder) : base(coder)
		{
		}
		#endregion
	}
	#endregion
}
