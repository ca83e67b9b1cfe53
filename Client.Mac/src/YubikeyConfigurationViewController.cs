/*
 * Collects a YubiKey value for a second factor. The dialog's OK is accepted only when
 * YubikeyManager.ValidateKey accepts the value, or when the "configure later" checkbox is both
 * shown and ticked. The Yubikey and CanConfigureLater setters each recompute canSave, which the OK
 * button is bound to. The checkbox is created in code, hidden unless the constructor allows
 * deferral, and passed to the dialog host through AdditionalDialogControls.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Client;
using Core;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager
{
    [Register("YubikeyConfigurationView")]
    public class YubikeyConfigurationView : BaseView
    {
        public YubikeyConfigurationView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public YubikeyConfigurationView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register("YubikeyConfigurationViewController")]
    public class YubikeyConfigurationViewController : BaseViewController
    {
        public YubikeyConfigurationViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public YubikeyConfigurationViewController(NSCoder coder) : base(coder)
        {
        }

        public YubikeyConfigurationViewController(bool canConfigureLater = false) : base(nameof(YubikeyConfigurationViewController), NSBundle.MainBundle)
        {
            // Field initializers run before the base constructor, so the checkbox exists here.
            // Hiding it makes OnBeforeOKClick ignore CanConfigureLater.
            this.canConfigureLater.Hidden = !canConfigureLater;
        }

        [Outlet]
        private HeaderView headerView { get; set; }

        /// <summary>
        /// Returns a new array on each read, holding only the checkbox built in code.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { canConfigureLater };

        [Export("canConfigureLater")]
        public bool CanConfigureLater
        {
            get => canConfigureLater_;
            private set
            {
                WillChangeValue(nameof(CanConfigureLater));
                canConfigureLater_ = value;
                // For example, with deferral off and Yubikey empty or null, canSave is false. It
                // turns true once either condition holds.
                canSave = canConfigureLater_ || !string.IsNullOrEmpty(Yubikey);
                DidChangeValue(nameof(CanConfigureLater));
            }
        }

        public new YubikeyConfigurationView View => (YubikeyConfigurationView)base.View;

        [Export("yubikey")]
        public string Yubikey
        {
            get => yubikey;
            set
            {
                WillChangeValue(nameof(Yubikey));
                yubikey = value;
                // The typed value is recomputed on every change, so canSave follows the field as
                // the user types.
                canSave = canConfigureLater_ || !string.IsNullOrEmpty(Yubikey);
                DidChangeValue(nameof(Yubikey));
            }
        }

        [Export("canSave")]
        private bool canSave
        {
            get => canSave_;
            set
            {
                WillChangeValue(nameof(canSave));
                canSave_ = value;
                DidChangeValue(nameof(canSave));
            }
        }

        private string yubikey;
        private bool canConfigureLater_;
        private bool canSave_;

        private readonly NSButton canConfigureLater = new NSButton();

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            headerView.Title = Properties.UIResources.FrmYubikeyConfiguration_WizardTitle;
            headerView.Image = Managers.ImageResources.RibbonYubikeyLarge;

            DialogHost.OKButton.Title = Properties.UIResources.butSave;
            DialogHost.OKButton.Bind(nameof(canSave).ToNSString(), this, nameof(canSave), ObjectHelper.NSDictionaryEmpty);

            canConfigureLater.SetButtonType(NSButtonType.Switch);
            canConfigureLater.Title = Properties.UIResources.lblConfigureLaterByUser;
            // The key path matches the exported CanConfigureLater, so ticking the box runs its
            // setter and updates canSave.
            canConfigureLater.Bind("value".ToNSString(), this, "canConfigureLater", ObjectHelper.NSDictionaryEmpty);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick()) return false;

            // A ticked checkbox only skips validation while it is visible.
            if (!canConfigureLater.Hidden && CanConfigureLater)
                return true;

            // The empty check comes first, so ValidateKey is never called with a null or empty
            // value.
            if (string.IsNullOrEmpty(Yubikey) || !YubikeyManager.ValidateKey(Yubikey))
            {
                UIService.ShowMessage(Properties.MsgResources.UnableToValidateYourYubikey);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disposes and nulls the header outlet, and a repeated call does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }
    }
}
