/*
 * Native-backed view for entry selection, built from a handle or a nib archive; it declares no
 * outlets, so releasing them does nothing.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using ObjCRuntime;
namespace Daldevel.RemoteDesktopManager
{
    [Register ("EntrySelectionView")]
    public class EntrySelectionView : Client.BaseView
    {
		public EntrySelectionView(IntPtr handle) : base(handle) { }

		[Export("initWithCoder:")]
		public EntrySelectionView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
