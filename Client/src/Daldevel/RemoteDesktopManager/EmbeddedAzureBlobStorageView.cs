/*
 * View class with only the native-handle and nib-decoding constructors, adding no members to
 * Client.BaseView.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    public partial class EmbeddedAzureBlobStorageView : Client.BaseView
    {
        public EmbeddedAzureBlobStorageView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public EmbeddedAzureBlobStorageView (NSCoder coder) : base (coder)
        {
        }
    }
}
