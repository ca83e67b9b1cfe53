/*
 * Declares a view that the Objective-C runtime can create under its registered name, either around
 * an existing native handle or when it is decoded from an archive.
 */
using System.Security.Cryptography;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Recording;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.UIGridViews;
using Foundation;
using ObjCRuntime;
using CoreGraphics;

namespace Client
{
    [Register("ConnectionRecordingListView")]
    public class ConnectionRecordingListView : BaseView
    {
        public ConnectionRecordingListView(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// The export lets the runtime call this constructor when the view is unarchived.
        /// </summary>
        [Export("initWithCoder:")]
        public ConnectionRecordingListView(NSCoder coder) : base(coder)
        {
        }
    }
}
