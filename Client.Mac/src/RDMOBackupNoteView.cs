/*
 * Registers a view type with the Objective-C runtime so it can be built from a native handle or
 * unarchived from a XIB; it holds no state and its ReleaseUI does nothing.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Foundation.Register("RDMOBackupNoteView")]
    public class RDMOBackupNoteView : Client.BaseView
    {
        public RDMOBackupNoteView(IntPtr handle)
            : base(handle)
        {

        }

        // Called when created directly from a XIB file
        [Foundation.Export("initWithCoder:")]
        public RDMOBackupNoteView(Foundation.NSCoder coder)
            : base(coder)
        {
        }

        void ReleaseUI()
        {
        }
    }
}
