/*
 * Native view behind the advanced Wayk tab; the runtime creates it either from a native handle or
 * from a nib.
 */
using System;

using AppKit;
using Foundation;

namespace Client
{
    [Register ("WaykAdvancedTabView")]
    public partial class WaykAdvancedTabView : BaseView
    {
        public WaykAdvancedTabView (IntPtr handle) : base (handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public WaykAdvancedTabView (NSCoder coder) : base (coder)
        {
        }
    }
}
