/*
 * Registers a `BaseView` subclass with the Objective-C runtime for the permission sets pane,
 * adding only the constructors AppKit uses to wrap a handle or load it from a nib.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Client
{
    [Register("DataSourceSettingsPermissionSetsView")]
    public class DataSourceSettingsPermissionSetsView : BaseView
    {
        public DataSourceSettingsPermissionSetsView(NativeHandle handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public DataSourceSettingsPermissionSetsView(NSCoder coder) : base(coder)
        {
        }
    }
}
