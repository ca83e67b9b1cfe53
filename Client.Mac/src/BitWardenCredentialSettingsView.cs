/*
 * Exposes a BaseView subclass to Objective-C under its registered name, with the handle and coder
 * constructors the runtime uses to create it.
 */
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BitWardenCredentialSettingsView")]
    public class BitWardenCredentialSettingsView : BaseView
    {
        public BitWardenCredentialSettingsView(System.IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BitWardenCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }
    }
}
