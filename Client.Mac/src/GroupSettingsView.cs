/*
 * BaseView subclass registered for use from a nib, with handle and coder constructors and an empty
 * OnDispose hook.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(GroupSettingsView))]
    public class GroupSettingsView : BaseView
    {
        public GroupSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public GroupSettingsView(NSCoder coder) : base(coder)
        {
        }

        private void OnDispose()
        {
        }
    }
}
