/*
 * Runs the two-factor login dialog for a password manager credential. When the nib loads, it sets
 * the header's image and title and builds a remember-me checkbox. The checkbox is handed out
 * through AdditionalDialogControls. Authentificator raises key-value change notifications so
 * bindings on "authentificator" see new values, and RememberMe holds the checkbox choice for the
 * caller.
 */
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.ViewHelpers;
using Daldevel.Utils;
using Core.Types.Geometry;
using Core.Types.Geometry.Struct;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("OnePasswordTwoFactorLoginViewController")]
    public class OnePasswordTwoFactorLoginViewController : BaseViewController
    {

        bool _rememberMe = false;
        private readonly NSButton _rememberMeButton = new NSButton();


        public OnePasswordTwoFactorLoginViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public OnePasswordTwoFactorLoginViewController(NSCoder coder) : base(coder) { }

        /// <summary>
        /// Loads the view from its nib in the main bundle.
        /// </summary>
        public OnePasswordTwoFactorLoginViewController() : base("OnePasswordTwoFactorLoginView", NSBundle.MainBundle) { }


        public override IEnumerable<NSControl> AdditionalDialogControls  
        {
            // Returns a new array on each read, but it always holds the same checkbox instance.
            get { return new NSControl[] { _rememberMeButton }; }
        }



        string _authentificator = string.Empty;
        [Export("authentificator")]
        public string Authentificator {
            get
            {
                return _authentificator;
            }
            set
            {
                // The Will/Did change calls around the assignment let key-value observers and
                // bindings on "authentificator" pick up the new value.
                WillChangeValue("authentificator");
                _authentificator = value;
                DidChangeValue("authentificator");
            }
        }



        public bool RememberMe {
            get { return _rememberMe; }
            set
            {
                _rememberMe = value;
            }
        }


        /// <summary>
        /// Hides the base View with a typed cast, which throws if the loaded view is of another
        /// type.
        /// </summary>
        public new OnePasswordTwoFactorLoginView View { get { return (OnePasswordTwoFactorLoginView)base.View; } }


        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvTwoHeader.Image = Managers.ImageResources.CredentialOnePasswordLarge;
            hvTwoHeader.Title = Properties.UIResources.gbOnePasswordTwoFactor;

            _rememberMeButton.Title = UIResources.lblRememberMe;

            _rememberMeButton.BezelStyle = NSBezelStyle.Rounded;
            _rememberMeButton.Bordered = true;
            _rememberMeButton.Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize);
            _rememberMeButton.SetButtonType(NSButtonType.Switch);
            // The handler is attached here, so it is attached once each time the nib is loaded.
            _rememberMeButton.Activated += ResetPasswordButton_Activated;
            // Starts false to match the checkbox, which is unchecked when created.
            RememberMe = false;
        }



        private void ResetPasswordButton_Activated(object sender, EventArgs e)
        {
            // Flips the stored value on each activation instead of reading the checkbox state, so
            // it stays in step only while every change comes through this handler.
            RememberMe = !RememberMe;
        }

        [Outlet]
        private HeaderView hvTwoHeader { get; set; }

        private void ReleaseDesignerOutlets()
        {
            // Disposes the header outlet and clears the reference so later code sees null instead
            // of a released view.
            if (hvTwoHeader != null)
            {
                hvTwoHeader.Dispose();
                hvTwoHeader = null;
            }
        }
    }
}
