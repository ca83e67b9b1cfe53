/*
 * Plain view class registered with the Objective-C runtime so a nib can create it; it adds no
 * behaviour of its own.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(SelectDPSEntryView))]
    public class SelectDPSEntryView : Client.BaseView
    {
        public SelectDPSEntryView(IntPtr handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public SelectDPSEntryView(Foundation.NSCoder coder) : base(coder)
        {

        }
    }
}
