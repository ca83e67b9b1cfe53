/*
 * Registers a report view with the Objective-C runtime and passes the native-handle and NSCoder
 * constructors through to BaseView.
 */
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("EntrySecurityAnalyzerReportView")]
    public class EntrySecurityAnalyzerReportView : BaseView
    {
        public EntrySecurityAnalyzerReportView(ObjCRuntime.NativeHandle handle) : base (handle)
        {
        }

        // Used when loading from storyboard
        [Export("initWithCoder:")]
        public EntrySecurityAnalyzerReportView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
