/*
 * Registers the view for the to-do status multi-select; it only passes native construction on to
 * BaseView.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("MultiSelectTodoStatusView")]
	public partial class MultiSelectTodoStatusView : BaseView
	{
		/// <summary>
		/// Runtime wrapper constructor.
		/// </summary>
		public MultiSelectTodoStatusView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Used when the view is unarchived from a nib.
		/// </summary>
		[Export ("initWithCoder:")]
		public MultiSelectTodoStatusView (NSCoder coder) : base (coder)
		{
		}
	}
}
