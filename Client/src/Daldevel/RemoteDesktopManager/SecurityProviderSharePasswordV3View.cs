/*
 * Native view class for the V3 share-password page; both constructors only forward to
 * Client.BaseView, one for a native handle and one for a nib coder.
 */
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityProviderSharePasswordV3View")]
    public class SecurityProviderSharePasswordV3View : Client.BaseView
    {
        public SecurityProviderSharePasswordV3View(NativeHandle handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public SecurityProviderSharePasswordV3View(NSCoder coder) : base(coder)
        {
            
        }
    }
}
