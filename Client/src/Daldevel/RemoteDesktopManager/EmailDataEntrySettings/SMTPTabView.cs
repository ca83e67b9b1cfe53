/*
 * Native-backed view for the SMTP tab with no outlets of its own; the constructors let native code
 * wrap a handle or decode it from a nib.
 */
namespace Daldevel.RemoteDesktopManager.EmailDataEntrySettings
{
    using System;
    using Foundation;
    using global::Client;

    [Register("SMTPTabView")]
    public class SMTPTabView : BaseView
    {
        public SMTPTabView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SMTPTabView(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
