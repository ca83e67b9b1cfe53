/*
 * Cocoa view registered under its class name, giving the handle and NSCoder constructors the
 * native runtime calls. It has no outlets to release.
 */
#region Imports

using Client;
using Foundation;
using System;
using System.CodeDom.Compiler;

#endregion

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectAuthAnvilPasswordServerEntryView")]
	public class SelectAuthAnvilPasswordServerEntryView : BaseView
	{
		public SelectAuthAnvilPasswordServerEntryView (IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SelectAuthAnvilPasswordServerEntryView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
