/*
 * A Cocoa view class with no logic of its own; its constructors only forward the native handle or
 * coder to BaseView.
 */
using System;
using Foundation;

namespace Client
{
    [Register ("SelectPAMEntryView")]
    public class SelectPAMEntryView : BaseView
    {
        public SelectPAMEntryView(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectPAMEntryView(NSCoder coder)
            : base(coder)
        {
        }
    }
}
