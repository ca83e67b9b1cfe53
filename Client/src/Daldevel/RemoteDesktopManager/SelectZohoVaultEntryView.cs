/*
 * Native-backed AppKit view for the Zoho Vault entry picker, created from a handle or unarchived
 * from a nib.
 */
using System;

using Client;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SelectZohoVaultEntryView : BaseView
	{
		public SelectZohoVaultEntryView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SelectZohoVaultEntryView (NSCoder coder) : base(coder)
		{
		}
	}
}
