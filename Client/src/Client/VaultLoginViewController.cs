/*
 * Backs a dialog that asks for a vault's password, showing the vault name and an image supplied by
 * the caller. AwakeFromNib fills the header, binds the password field to Password on every
 * keystroke, and in a dialog host enables OK only for a value the transformer accepts.
 */
using System;
using AppKit;
using Client.Controls;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client
{
    [Register("VaultLoginViewController")]
    public class VaultLoginViewController : BaseViewController
    {
        /// <summary>
        /// _image and _vault are set only by the vaultName constructor; the handle and NSCoder
        /// constructors leave both null.
        /// </summary>
        private readonly NSImage _image;
        private string _password;
        private readonly string _vault;

        public VaultLoginViewController (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public VaultLoginViewController(NSCoder coder) : base(coder)
        {
        }

        public VaultLoginViewController(string vaultName, NSImage image) : base(Resources.VaultLoginViewController, NSBundle.MainBundle)
        {
            _vault = vaultName;
            _image = image;
        }

        [Export("password")]
        public string Password
        {
            get
            {
                return _password;
            }
            // Raises the KVO notification that the OK button's enabled binding observes.
            private set
            {
                WillChangeValue("password");
                _password = value;
                DidChangeValue("password");
            }
        }

        /// <summary>
        /// Exported under "vault" so the nib can bind to the name; the backing field is readonly,
        /// so no KVO calls are needed.
        /// </summary>
        [Export("vault")]
        private string Vault => _vault;

        public new VaultLoginView View => (VaultLoginView)base.View;

        [Outlet]
        private HeaderView headerView { get; set; }

        [Outlet]
        private RDMPasswordView masterPasswordView { get; set; }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = UIResources.gbVaultLogin;
            // Uses the image passed to the constructor, so a controller built from a nib gets a
            // null image here.
            headerView.NSImage = _image;

            if (DialogHost != null)
            {
                DialogHost.OKButton.Bind("enabled", this, "password", new NSObjectExtensions.BindingOptions
                {
                    ValueTransformer = new IsNotNullNorEmptyTransformer()
                });
            }

            masterPasswordView.ShowToggleButton = true;
            masterPasswordView.ShowOptionButton = false;

            masterPasswordView.TextField.Bind("value", this, "password", new NSObjectExtensions.BindingOptions
            {
                ContinuouslyUpdatesValue = true
            });
        }

        /// <summary>
        /// Disposes each outlet wrapper and nulls it, skipping any already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (masterPasswordView != null)
            {
                masterPasswordView.Dispose();
                masterPasswordView = null;
            }
        }
    }
}
