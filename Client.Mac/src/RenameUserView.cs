/*
 * Registers an empty view class for the rename-user nib, with handle and coder constructors. Its
 * ReleaseDesignerOutlets releases nothing.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("RenameUserView")]
    public class RenameUserView : Client.BaseView
    {
        public RenameUserView (IntPtr handle) : base (handle)
        {
        }

#pragma warning disable 109
		[Export("initWithCoder:")]
		public RenameUserView (NSCoder coder) : base (coder)
		{
		}
#pragma warning restore 109

		private void ReleaseDesignerOutlets()
		{
		}
    }
}
