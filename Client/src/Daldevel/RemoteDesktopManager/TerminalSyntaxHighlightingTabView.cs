/*
 * Registers this view with the Objective-C runtime under its own class name, adding only the
 * native handle and coder constructors to BaseView.
 */
using Client;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(TerminalSyntaxHighlightingTabView))]
    public class TerminalSyntaxHighlightingTabView : BaseView
    {
        public TerminalSyntaxHighlightingTabView(NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public TerminalSyntaxHighlightingTabView(NSCoder coder) : base(coder) { }
    }
}
