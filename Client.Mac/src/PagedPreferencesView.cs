/*
 * Container view for the paged preferences controller, with the handle and coder constructors
 * needed when loading it from a nib.
 */
using System;
using System.CodeDom.Compiler;
using AppKit;
using Client;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PagedPreferencesView")]
	public partial class PagedPreferencesView : BaseView
	{
		public PagedPreferencesView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public PagedPreferencesView(NSCoder coder) : base(coder) {

		}
	}
}
