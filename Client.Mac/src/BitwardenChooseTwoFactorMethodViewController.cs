/*
 * Provides the view controller for choosing one of the two-factor methods a Bitwarden login
 * offers, with a nib-loaded view topped by a header. The typed constructor splits the MfaMethod
 * values into the offered list and a second list of everything else, and makes the first offered
 * method the current one. The exported availableMfaMethods array is built lazily by filtering the
 * full enum list against that second list. The exported currentMfaMethod property maps the chosen
 * enum to its EnumValueModel for Cocoa bindings. Instances made from a handle or coder have no
 * offered list and expose every MfaMethod value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Client;
using Client.Scaffolds;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using PasswordManagerAccess.Bitwarden.Ui;

namespace Daldevel.RemoteDesktopManager
{
    [Register(nameof(BitwardenChooseTwoFactorMethodView))]
    public class BitwardenChooseTwoFactorMethodView : BaseView
    {
        public BitwardenChooseTwoFactorMethodView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BitwardenChooseTwoFactorMethodView(NSCoder coder) : base(coder)
        {
        }
    }

    [Register(nameof(BitwardenChooseTwoFactorMethodViewController))]
    public class BitwardenChooseTwoFactorMethodViewController : BaseViewController
    {
        public BitwardenChooseTwoFactorMethodViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BitwardenChooseTwoFactorMethodViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Starts as six methods, but after the typed constructor it holds every MfaMethod value
        /// the account did not offer. None stays here because it is stripped from the offered list
        /// first.
        /// </summary>
        private readonly List<MfaMethod> _supportedMfaMethods = new List<MfaMethod>()
        {
           MfaMethod.None,
           MfaMethod.Email,
           MfaMethod.Authenticator,
           MfaMethod.Yubikey,
           MfaMethod.Fido2Webauthn,
           MfaMethod.OneDuo
        };
        /// <summary>
        /// Holds the offered methods without None. It is null when the controller comes from a
        /// handle or coder, which makes AvailableMfaMethodsNsArray use the unfiltered enum list.
        /// </summary>
        private readonly List<MfaMethod> _availableMfaMethods;
        /// <summary>
        /// Caches AvailableMfaMethodsNsArray; it is built on first read and never rebuilt.
        /// </summary>
        private NSArray _availableMfaMethodsNsArray;
        private MfaMethod _currentMfaMethods;

        [Outlet]
        private HeaderView headerView { get; set; }

        /// <summary>
        /// availableMethods must be non-null and contain at least one method besides None, since
        /// the first remaining entry becomes the selection. Example: [None, Email, Yubikey] leaves
        /// offered = [Email, Yubikey], the other list = [None, Authenticator, Fido2Webauthn,
        /// OneDuo] plus any further enum values, and current = Email.
        /// </summary>
        public BitwardenChooseTwoFactorMethodViewController(MfaMethod[] availableMethods) : base("BitwardenChooseTwoFactorMethodViewController", NSBundle.MainBundle)
        {
            _availableMfaMethods = availableMethods.ToList();
            // List.Remove drops only the first None, so a second None in the input would stay in
            // the offered list.
            _availableMfaMethods.Remove(MfaMethod.None);

            foreach (var currentMfaMethod in _availableMfaMethods)
            {
                _supportedMfaMethods.Remove(currentMfaMethod);
            }

            // Appends enum values outside the initial six, skipping any already present or
            // offered, so no value is listed twice.
            _supportedMfaMethods.AddRange(Enum.GetValues(typeof(MfaMethod)).Cast<MfaMethod>().Where(m => !_availableMfaMethods.Contains(m) && !_supportedMfaMethods.Contains(m)));

            _currentMfaMethods = _availableMfaMethods[0];
        }

        [Export("availableMfaMethods")]
        private NSArray AvailableMfaMethodsNsArray
        {
            get
            {
                if (_availableMfaMethodsNsArray == null)
                {
                    if (_availableMfaMethods == null)
                    {
                        _availableMfaMethodsNsArray = UIHelper.GetEnumValues<MfaMethod>();
                    }
                    else
                    {
                        // Filters the full enum list against the methods the account did not
                        // offer.
                        _availableMfaMethodsNsArray = UIHelper.FilterEnumValues<MfaMethod>(UIHelper.GetEnumValues<MfaMethod>(), _supportedMfaMethods);
                    }
                }
                
                return _availableMfaMethodsNsArray;
            }
        }

        [Export("currentMfaMethod")]
        public EnumValueModel CurrentMfaMethod
        {
            get
            {
                // Matches the model whose integer Value equals the current enum; returns null if
                // the cached array has no such entry.
                return AvailableMfaMethodsNsArray.ToManagedArray<EnumValueModel>().FirstOrDefault(w => w.Value == (int)_currentMfaMethods);
            }
            set
            {
                // The change notifications bracket the assignment so bound controls pick up the
                // new selection.
                WillChangeValue("currentMfaMethod");

                // A null model, or an integer that is not a defined MfaMethod, falls back to the
                // first offered method instead of storing an invalid value.
                if (value == null || !Enum.IsDefined(typeof(MfaMethod), value.Value))
                {
                    _currentMfaMethods = _availableMfaMethods[0];
                }
                else
                {
                    _currentMfaMethods = (MfaMethod)value.Value;
                }

                DidChangeValue("currentMfaMethod");
            }
        }

        #region Public

        public new BitwardenChooseTwoFactorMethodView View => (BitwardenChooseTwoFactorMethodView)base.View;

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // The header is filled here because the outlet is connected only once the nib has
            // loaded.
            headerView.Title = UIResources.gbBitwardenChooseTwoFactorMethod;
            headerView.Image = ImageResources.DashboardBitwardenLarge;
        }
        #endregion

        #region Private

        private void ReleaseDesignerOutlets()
        {
            // The null check and reset make a second call a no-op.
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }
        }

        #endregion
    }
}
