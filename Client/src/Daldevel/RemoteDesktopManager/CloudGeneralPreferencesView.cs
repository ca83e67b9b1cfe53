/*
 * Registers a view type with the Objective-C runtime and gives it only the handle and
 * initWithCoder: constructors, so it can be wrapped or loaded from a nib.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CloudGeneralPreferencesView")]
    public class CloudGeneralPreferencesView : BaseView
    {
        public CloudGeneralPreferencesView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public CloudGeneralPreferencesView(NSCoder coder) : base(coder)
        {
        }
    }
}
