/*
 * Registers the view for the user multi-select; construction is only passed on to BaseView.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiSelectUsersView")]
	public partial class MultiSelectUsersView : BaseView
	{
		/// <summary>
		/// Runtime wrapper constructor.
		/// </summary>
		public MultiSelectUsersView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Used when the view is unarchived from a nib.
		/// </summary>
		[Export ("initWithCoder:")]
		public MultiSelectUsersView (NSCoder coder) : base (coder)
		{
		}
	}
}
