/*
 * Registers the native view ConnectionEntryInformationView and forwards the handle and NSCoder
 * construction paths to BaseView without adding behavior.
 */
using System;
using Foundation;

namespace Client
{
    [Register ("ConnectionEntryInformationView")]
    public class ConnectionEntryInformationView : BaseView
    {
        public ConnectionEntryInformationView (IntPtr handle) : base (handle)
        {
        }

        [Export ("initWithCoder:")]
        public ConnectionEntryInformationView (NSCoder coder) : base (coder)
        {
        }
    }
}
