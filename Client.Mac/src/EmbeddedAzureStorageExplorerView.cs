/*
 * Registered view for the embedded Azure storage explorer, constructible from a native handle or
 * when decoded from a nib.
 */
using System;
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register (nameof(EmbeddedAzureStorageExplorerView))]
	public class EmbeddedAzureStorageExplorerView : BaseView
	{
		public EmbeddedAzureStorageExplorerView (IntPtr handle) : base (handle) {}

		[Export ("initWithCoder:")]
		public EmbeddedAzureStorageExplorerView (NSCoder coder) : base (coder) {}
	}
}
