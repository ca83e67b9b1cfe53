/*
 * Controller for a nib-loaded login view of the same name. It exposes the account, key and
 * trust-device flags as KVC properties whose setters send change notifications, so bindings follow
 * every change. After the nib loads, it fills the header and, when hosted in a dialog, binds the
 * OK button's enabled state to key through a StringNotNullOrEmptyValueTransformer.
 */
using System;

using AppKit;
using Foundation;

using Core.Graphics;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("GoogleAuthenticatorLoginViewController")]
    public class GoogleAuthenticatorLoginViewController : BaseViewController
    {
        private string _account = string.Empty;
        private string _key = string.Empty;
        private bool _showTrustThisDevice = false;
        private bool _trustThisDevice = false;

        public GoogleAuthenticatorLoginViewController(IntPtr handle) : base(handle) {}

        [Export("initWithCoder:")]
        public GoogleAuthenticatorLoginViewController(NSCoder coder) : base(coder) {}

        public GoogleAuthenticatorLoginViewController() : base("GoogleAuthenticatorLoginViewController", NSBundle.MainBundle) {}

        /// HeaderView (GoogleAuthenticatorLoginViewController)
        [Outlet]
        private Client.HeaderView headerView { get; set; }
        /// <summary>
        /// Disposes the header view and clears the reference, so later code sees null instead of a
        /// disposed object.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (headerView != null) {
                headerView.Dispose ();
                headerView = null;
            }
        }

        /// Account
        [Export("account")]
        public string Account
        {
            get { return _account; }
            // Notifies observers on every set, even when the value is the same.
            set
            {
                WillChangeValue("account");
                _account = value;
                DidChangeValue("account");
            }
        }

        /// Key
        [Export("key")]
        public string Key
        {
            get { return _key; }
            set
            {
                WillChangeValue("key");
                _key = value;
                DidChangeValue("key");
            }
        }

        /// ShowTrustThisDevice
        [Export("showTrustThisDefice")]
        public bool ShowTrustThisDevice
        {
            get { return _showTrustThisDevice; }
            set
            {
                // The notified key matches the exported key, so bindings on the exported name
                // are told of this change.
                WillChangeValue("showTrustThisDefice");
                _showTrustThisDevice = value;
                DidChangeValue("showTrustThisDefice");
            }
        }

        /// TrustThisDevice
        [Export("trustThisDevice")]
        public bool TrustThisDevice
        {
            get { return _trustThisDevice; }
            set
            {
                // As above, the notified key is the exported "trustThisDevice".
                WillChangeValue("trustThisDevice");
                _trustThisDevice = value;
                DidChangeValue("trustThisDevice");
            }
        }

        //strongly typed view accessor
        public new GoogleAuthenticatorLoginView View
        {
            get
            {
                // The cast throws if the nib's root view is not a GoogleAuthenticatorLoginView.
                return (GoogleAuthenticatorLoginView)base.View;
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.FrmGoogleAuthenticatorLogin_WizardTitle;
            headerView.Image = ImageResources.RibbonGoogleAuthenticatorLarge;

            // With no dialog host there is no OK button to bind, so the binding is skipped.
            if (DialogHost != null)
            {
                // The button's enabled state is recomputed each time the Key setter sends its
                // change notification.
                DialogHost.OKButton.Bind("enabled", this, "key", NSDictionary.FromObjectAndKey(new StringNotNullOrEmptyValueTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            }
        }
    }
}
