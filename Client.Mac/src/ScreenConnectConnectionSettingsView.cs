/*
 * A nib-backed settings view that only supplies the constructors AppKit needs to create it from a
 * native handle or from archived nib data.
 */
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("ScreenConnectConnectionSettingsView")]
    public class ScreenConnectConnectionSettingsView : BaseView
    {
        public ScreenConnectConnectionSettingsView (System.IntPtr handle) : base (handle) { }

        [Export("initWithCoder:")]
        public ScreenConnectConnectionSettingsView (NSCoder coder) : base (coder) { }

        private void _Init() { } 

    }
}
