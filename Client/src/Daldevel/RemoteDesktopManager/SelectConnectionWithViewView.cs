/*
 * Registers the view under its Objective-C name and supplies the handle and NSCoder constructors
 * the runtime uses to create or unarchive it.
 */
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager;

[Register("SelectConnectionWithViewView")]
public class SelectConnectionWithViewView : BaseView
{
    public SelectConnectionWithViewView(ObjCRuntime.NativeHandle handle) : base(handle)
    {
    }

    [Export("initWithCoder:")]
    public SelectConnectionWithViewView(NSCoder coder) : base(coder)
    {
    }
}
