using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// View class registered with the Objective-C runtime under this exact name so the interface
    /// file can instantiate it; renaming the string breaks loading.
    /// </summary>
    [Register("RDMOSendSupportMessageView")]
    public class RDMOSendSupportMessageView : BaseView
    {
        public RDMOSendSupportMessageView(IntPtr handle) : base(handle)
        {
        }

        //This constructor will be called when using the custom class through XCode interface builder
        [Export("initWithCoder:")]
        public RDMOSendSupportMessageView(NSCoder coder)
            : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
