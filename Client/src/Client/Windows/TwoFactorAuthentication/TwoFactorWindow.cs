/*
 * Base for second-factor setup dialogs that records whether configuring may be deferred;
 * subclasses can still change CanConfigureLater.
 */
namespace Client.Windows.TwoFactorAuthentication
{
    using System;
    using Client.Helpers;
    using Client.Windows;

    public abstract class TwoFactorWindow : BaseModalDialog
    {
        protected TwoFactorWindow(bool canConfigureLater, IntPtr handle) : base(handle)
        {
            this.CanConfigureLater = canConfigureLater;
        }

        public bool CanConfigureLater { get; protected set; }
    }
}
