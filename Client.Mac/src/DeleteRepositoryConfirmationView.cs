/*
 * Declares the Cocoa view class registered as DeleteRepositoryConfirmationView, with only the two
 * native constructors it needs to be created from a nib.
 */
using System;
using Client;
using Foundation;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager
{
    [Register("DeleteRepositoryConfirmationView")]
    public partial class DeleteRepositoryConfirmationView : BaseView
    {
        public DeleteRepositoryConfirmationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DeleteRepositoryConfirmationView(NSCoder coder) : base(coder)
        {
        }
    }
}
