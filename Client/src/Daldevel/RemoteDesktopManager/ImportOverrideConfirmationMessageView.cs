/*
 * Root view for the override-confirmation dialog; it only forwards native-handle and NSCoder
 * construction to BaseView so the dialog can be created from a nib or archive.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public partial class ImportOverrideConfirmationMessageView : BaseView
    {
        public ImportOverrideConfirmationMessageView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ImportOverrideConfirmationMessageView(NSCoder coder) : base(coder)
        {
        }
    }
}
