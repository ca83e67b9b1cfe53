/*
 * Registers the view with the Objective-C runtime under this name and provides the two
 * constructors it needs to be created from a native handle or from an archive.
 */
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;

namespace Client
{
    [Register("EmbeddedCyberArkDashboardView")]
    public class EmbeddedCyberArkDashboardView : BaseView
    {
        public EmbeddedCyberArkDashboardView(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedCyberArkDashboardView(NSCoder coder) : base(coder)
        {
        }
    }
}
