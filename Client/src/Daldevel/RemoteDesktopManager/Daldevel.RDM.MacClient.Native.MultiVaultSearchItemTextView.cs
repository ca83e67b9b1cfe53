/*
 * Registers the view for the text search item under its Objective-C name so a nib can create it;
 * one constructor wraps a native handle and the other decodes from a nib.
 */
namespace Daldevel.RemoteDesktopManager
{
	using AppKit;
	using Client;
	using Client.Scaffolds;
	using Daldevel.RemoteDesktopManager.Business;
	using Daldevel.RemoteDesktopManager.Forms;
	using Daldevel.RemoteDesktopManager.Presenters;
	using Foundation;
	using System;


	[Register("MultiVaultSearchItemTextView")]
	public partial class MultiVaultSearchItemTextView : BaseView
	{
		public MultiVaultSearchItemTextView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MultiVaultSearchItemTextView(NSCoder coder) : base(coder) { }
	}
}
