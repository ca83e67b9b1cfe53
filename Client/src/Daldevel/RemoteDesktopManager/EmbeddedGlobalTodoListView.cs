/*
 * Registers the root view type of the embedded global to-do list; it only forwards native
 * construction to BaseView.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using CoreGraphics;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedGlobalTodoListView")]
	public partial class EmbeddedGlobalTodoListView : BaseView
	{
		/// <summary>
		/// Called when the runtime wraps an existing native view.
		/// </summary>
		public EmbeddedGlobalTodoListView (IntPtr handle) : base (handle)
		{
		}
		
		/// <summary>
		/// Called when the view is loaded from a nib.
		/// </summary>
		[Export ("initWithCoder:")]
		public EmbeddedGlobalTodoListView (NSCoder coder) : base (coder)
		{
		}
	}
}
