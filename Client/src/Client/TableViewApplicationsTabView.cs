/*
 * Registers a `BaseView` subclass with the Objective-C runtime, adding only the constructors
 * AppKit uses to wrap a handle or load it from a nib.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Client
{
    [Register("TableViewApplicationsTabView")]
    public class TableViewApplicationsTabView : BaseView
    {
        public TableViewApplicationsTabView(NativeHandle handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public TableViewApplicationsTabView(NSCoder coder) : base(coder)
        {
        }
    }
}
