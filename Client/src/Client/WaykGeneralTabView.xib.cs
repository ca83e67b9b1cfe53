/*
 * Native view behind the general Wayk tab; the runtime creates it either from a native handle or
 * from a nib.
 */
using System;

using AppKit;
using Foundation;

namespace Client
{
    [Register ("WaykGeneralTabView")]
    public partial class WaykGeneralTabView : BaseView
    {
        public WaykGeneralTabView (IntPtr handle) : base (handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public WaykGeneralTabView (NSCoder coder) : base (coder)
        {
        }
    }
}
