/*
 * Registers a BaseView subclass with the Objective-C runtime under its own name so a designer file
 * can create it, through either the handle or the coder constructor.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using Client;
    using Foundation;

    [Register(nameof(DefaultCredentialSettingsView))]
    public class DefaultCredentialSettingsView : BaseView
    {
        #region Constructors
        public DefaultCredentialSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DefaultCredentialSettingsView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
