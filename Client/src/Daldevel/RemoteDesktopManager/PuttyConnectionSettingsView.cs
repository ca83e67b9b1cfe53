/*
 * Registers a view type that can be created from a native handle or an archived coder and has no
 * outlets to release.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PuttyConnectionSettingsView")]
    public class PuttyConnectionSettingsView : Client.BaseView
    {
        public PuttyConnectionSettingsView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public PuttyConnectionSettingsView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
