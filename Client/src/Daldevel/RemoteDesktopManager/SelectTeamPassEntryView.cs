/*
 * AppKit view class for the TeamPass entry picker, with the native-handle and NSCoder constructors
 * Cocoa needs to recreate it.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SelectTeamPassEntryView : Client.BaseView
    {
        public SelectTeamPassEntryView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SelectTeamPassEntryView(NSCoder coder) : base(coder)
        {
        }
    }
}
