/*
 * Backs the password template editor: a registered AppKit view that can be created from an
 * existing native handle or decoded from a nib.
 */
using AppKit;
using Client;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EditPasswordTemplateView")]
    public class EditPasswordTemplateView : BaseView
    {
        public EditPasswordTemplateView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public EditPasswordTemplateView(NSCoder coder) : base(coder)
        {
        }
    }
}
