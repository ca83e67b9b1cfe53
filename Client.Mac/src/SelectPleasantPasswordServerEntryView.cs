/*
 * Declares a Cocoa view registered under its XIB name, with only the runtime's construction paths,
 * and its outlet disposal is empty.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("SelectPleasantPasswordServerEntryView")]
	public class SelectPleasantPasswordServerEntryView : Client.BaseView
	{
		public SelectPleasantPasswordServerEntryView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public SelectPleasantPasswordServerEntryView (NSCoder coder) : base (coder)
		{
		}

		private void DisposeOutlets()
		{
		}
	}
}
