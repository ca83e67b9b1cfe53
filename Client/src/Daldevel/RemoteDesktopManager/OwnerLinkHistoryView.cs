/*
 * Registers OwnerLinkHistoryView with the Objective-C runtime under that name, with constructors
 * for a native handle or an archive.
 */
using Foundation;

using AppKit;

using CoreGraphics;

using Client;
using Daldevel.RemoteDesktopManager.Business;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OwnerLinkHistoryView")]
    public class OwnerLinkHistoryView : BaseView
    {
        public OwnerLinkHistoryView(NativeHandle handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public OwnerLinkHistoryView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
