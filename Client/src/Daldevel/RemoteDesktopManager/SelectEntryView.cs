/*
 * Registers SelectEntryView with the Objective-C runtime and passes native-handle and coder
 * construction straight through to BaseView, adding no behavior of its own.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SelectEntryView")]
    public class SelectEntryView : BaseView
    {
        public SelectEntryView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectEntryView(NSCoder coder) : base(coder)
        {
        }
    }
}
