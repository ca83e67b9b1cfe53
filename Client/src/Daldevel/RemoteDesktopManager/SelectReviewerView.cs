/*
 * Registers the view class used by the reviewer picker; it adds nothing beyond the two runtime
 * constructors.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectReviewerView")]
    public class SelectReviewerView : Client.BaseView
    {
        public SelectReviewerView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectReviewerView(NSCoder coder) : base(coder)
        {
        }
    }
}
