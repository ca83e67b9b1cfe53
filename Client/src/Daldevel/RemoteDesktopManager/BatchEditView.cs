/*
 * An AppKit view registered with the Objective-C runtime as BatchEditView. It carries one
 * Connection through its ITouchConnection property, and BatchEditViewController assigns the first
 * connection of the batch to it once the nib has loaded.
 */
using System;
using Foundation;
using Client;
using CoreGraphics;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Resources;
using Status = Daldevel.RemoteDesktopManager.Business.ConnectionValidationResult.ValidationStatus;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchEditView")]
    public class BatchEditView : BaseView, ITouchConnection
    {
        private Connection touchConnection;

        // Called when created from unmanaged code
        public BatchEditView(IntPtr handle)
         : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public BatchEditView(NSCoder coder)
         : base(coder)
        {
        }

        /// <summary>
        /// Plain get and set on the backing field, with no change notification sent.
        /// </summary>
        public Connection TouchConnection { get { return touchConnection; } set { touchConnection = value; } }
    }
}
