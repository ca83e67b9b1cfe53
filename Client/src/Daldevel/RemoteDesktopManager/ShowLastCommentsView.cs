/*
 * Registers the native view class that hosts the last-comments dialog so its nib can create it,
 * and passes both construction paths to BaseView.
 */
using Foundation;

using AppKit;

using ObjCRuntime;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ShowLastCommentsView")]
    public class ShowLastCommentsView : BaseView
    {
        public ShowLastCommentsView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public ShowLastCommentsView(NSCoder coder) : base(coder)
        {
        }
    }
}
