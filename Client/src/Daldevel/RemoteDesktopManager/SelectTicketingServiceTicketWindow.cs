/*
 * Registers a view class under this name with the runtime; it only supplies the native-handle and
 * coder constructors.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectTicketingServiceTicketWindow")]
    public class SelectTicketingServiceTicketWindow : Client.BaseView
    {
        public SelectTicketingServiceTicketWindow(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectTicketingServiceTicketWindow(NSCoder coder) : base(coder)
        {
        }
    }
}
