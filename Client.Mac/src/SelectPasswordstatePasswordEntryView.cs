using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this exact name for the interface file; it is the view type the
    /// password-entry controller casts base.View to.
    /// </summary>
    [Register("SelectPasswordstatePasswordEntryView")]
    public class SelectPasswordstatePasswordEntryView : BaseView
    {
        public SelectPasswordstatePasswordEntryView(IntPtr handle) : base(handle)
        {
        }

        //This constructor will be called when using the custom class through XCode interface builder
        [Export("initWithCoder:")]
        public SelectPasswordstatePasswordEntryView(NSCoder coder)
            : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
