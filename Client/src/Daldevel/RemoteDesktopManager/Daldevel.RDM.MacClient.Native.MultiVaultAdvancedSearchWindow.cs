/*
 * Registers the window class under the Objective-C name the nib uses, so the advanced search
 * window controller can load it and reach it through its typed Window property; it adds no
 * behavior of its own.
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


	[Register("MultiVaultAdvancedSearchWindow")]
	public partial class MultiVaultAdvancedSearchWindow : BaseWindow
	{
		public MultiVaultAdvancedSearchWindow(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public MultiVaultAdvancedSearchWindow(NSCoder coder) : base(coder) { }

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();
		}
	}
}
