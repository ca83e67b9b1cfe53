/*
 * Registers a `BaseView` subclass with the Objective-C runtime, adding only the constructors
 * AppKit uses to wrap a native handle or unarchive it from a nib.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Client
{
    [Register("AdvancedUIModePreferencesView")]
    public class AdvancedUIModePreferencesView : BaseView
    {
        public AdvancedUIModePreferencesView(NativeHandle handle) : base(handle)
        {
        }
        
        [Export("initWithCoder:")]
        public AdvancedUIModePreferencesView(NSCoder coder) : base(coder)
        {
        }
    }
}
