/*
 * Native-registered view class for the folder-selection dialog, constructible from a native handle
 * or from a nib through its coder.
 */
using Foundation;
using AppKit;
using Client;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectFoldersView")]
    public class SelectFoldersView : BaseView
    {
        public SelectFoldersView(NativeHandle handle) : base(handle)
        {
        }

        // Called when created from unmanaged code
        [Export("initWithCoder:")]
        public SelectFoldersView(NSCoder coder) : base(coder)
        {
        }
    }
}
