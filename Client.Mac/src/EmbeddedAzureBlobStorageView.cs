/*
 * Registers an AppKit view subclass of Client.BaseView with the Objective-C runtime, adding no
 * behavior of its own.
 */
using System;
using AppKit;
using RemoteDesktopManager.AddOn;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedAzureBlobStorageView")]
    public class EmbeddedAzureBlobStorageView : Client.BaseView
    {
        public EmbeddedAzureBlobStorageView(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Runs when the view is decoded from an archive, such as a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public EmbeddedAzureBlobStorageView(NSCoder coder) : base(coder)
        {
            
        }
    }
}
