using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this exact name so the interface file can instantiate it; the string must
    /// match the class name used in the designer.
    /// </summary>
    [Register("SelectPasswordstatePasswordListEntryView")]
    public class SelectPasswordstatePasswordListEntryView : BaseView
    {
        public SelectPasswordstatePasswordListEntryView(IntPtr handle) : base(handle)
        {
        }

        //This constructor will be called when using the custom class through XCode interface builder
        [Export("initWithCoder:")]
        public SelectPasswordstatePasswordListEntryView(NSCoder coder)
            : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
