/*
 * Empty Cocoa view registered as PasswordTemplateOptionView, providing only the constructors used
 * to create it from a native handle or an archive.
 */
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PasswordTemplateOptionView")]
    public class PasswordTemplateOptionView : Client.BaseView
    {
        public PasswordTemplateOptionView(NativeHandle handle) : base(handle)
        {
        }

        // Called when created from unmanaged code
        [Export("initWithCoder:")]
        public PasswordTemplateOptionView(NSCoder coder) : base(coder)
        {
        }
    }
}
