/*
 * Builds, in code rather than from a nib, the settings page for a Wayk Den connection: a grid with
 * a host field, an account status label and a button that validates or clears validation against
 * the server. A validation token read from a per-connection TokenStore is kept in
 * _tempValidationToken, and whether it is empty drives the status text, the button title and the
 * button action. LoadView must run before OK, since it records the token and the starting host
 * that OnBeforeOKClick compares against. On OK the host must be an absolute http or https URL
 * unless the host repository is used.
 */
using System;

using CoreGraphics;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.WaykDen;
using Daldevel.RemoteDesktopManager.Utils.Extension;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

using Daldevel.UIGrid;
using Daldevel.WaykDen.Credentials;
using Extensions.String;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(WaykDenConnectionTypeDescriptor))]
    public class WaykDenConnectionSettingsViewController : BaseSettingsViewController
    {
        #region Constructors

        public WaykDenConnectionSettingsViewController(IntPtr handle) : base(handle)
        { }

        [Export("initWithCoder:")]
        public WaykDenConnectionSettingsViewController(NSCoder coder) : base(coder)
        { }

        public WaykDenConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, nameof(WaykDenConnectionSettingsView), NSBundle.MainBundle)
        { }
        #endregion

        #region Variables

        string _accountStatus;
        string _buttonTitle = string.Empty;
        /// <summary>
        /// Empty or null means the account is not validated; it is set from the TokenStore in
        /// LoadView and after a successful validation, and InvalidateAccount empties it.
        /// </summary>
        string _tempValidationToken;
        /// <summary>
        /// Host as it was when the view loaded; OnBeforeOKClick compares against it to detect an
        /// edit.
        /// </summary>
        string _oldHost;
        #endregion

        #region Properties

        /// <summary>
        /// Exported so the status label can bind to it; the setter's change notifications refresh
        /// the label whenever UpdateStatus assigns it.
        /// </summary>
        [Export("accountStatus")]
        string AccountStatus
        {
            get { return _accountStatus; }
            set
            {
                WillChangeValue(nameof(AccountStatus));
                _accountStatus = value;
                DidChangeValue(nameof(AccountStatus));
            }
        }

        [Export("buttonTitle")]
        string ButtonTitle
        {
            get { return _buttonTitle; }
            set
            {
                WillChangeValue(nameof(ButtonTitle));
                _buttonTitle = value;
                DidChangeValue(nameof(ButtonTitle));
            }
        }

        #endregion

        /// <summary>
        /// Replaces nib loading: the grid view is pinned to all four edges of a new BaseView with
        /// zero offsets, so it resizes with the page.
        /// </summary>
        public override void LoadView()
        {
            var contentView = CreateGridView();
            View = new BaseView();
            View.AddConstraints(new[] {
                    NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
                });
            View.AddSubview(contentView);

            // The token is looked up by connection ID, so each connection keeps its own validation
            // state.
            var store = new TokenStore(ConnectionModel.Connection.ID);
            _tempValidationToken = store.Get();

            UpdateStatus();

            _oldHost = ConnectionModel.WaykDen.Host;
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The host is checked only when the host field is in use; with the host repository the
            // field is disabled and its value is not checked here.
            if (!ConnectionModel.UseHostRepository)
            {
                if (string.IsNullOrEmpty(ConnectionModel.WaykDen.Host))
                {
                    Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired);
                    return false;
                }
                else
                {
                    // Requires an absolute URI with the http or https scheme. A value without a
                    // scheme fails TryCreate as absolute, and an ftp URL fails the scheme test;
                    // either one blocks OK.
                    if (!Uri.TryCreate(ConnectionModel.WaykDen.Host, UriKind.Absolute, out var uri) ||
                        (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
                    {
                        var result = Kernel.UIService.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl);
                        return false;
                    }
                }
            }

            // Compares against the host captured in LoadView; an unchanged host keeps the current
            // credential.
            if (ConnectionModel.WaykDen.Host != _oldHost)
            {
                if (string.IsNullOrEmpty(_tempValidationToken)) // if a new proxy configuration is pending but have not been validated yet, we don't want to uninit an already working session
                {
                    WaykDenManager.GetCredential(ConnectionModel.Connection.ID).Uninit();
                }
            }

            return true;
        }

        /// <summary>
        /// Lays out four 32-point rows, three of them filled, with a 250-point first column for
        /// labels and wider second cells for the values.
        /// </summary>
        NSView CreateGridView()
        {
            var grid = new Daldevel.UIGrid.UIGrid(nameof(CreateGridView));
            var box = grid.CreateBox(null);
            var rowHost = box.CreateRow(32);
            var rowAccountStatus = box.CreateRow(32);
            var rowTestConnection = box.CreateRow(32);
            var rowUI = box.CreateRow(32);

            var continuousUpdate = new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true };
            var invalidIfEmptyOptions = new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

            // Host
            var cellhostLabel = new UILabelCell(UIResources.lblHost, 250);
            rowHost.AddCell(cellhostLabel);

            var cellHost = new UITextFieldCell(400);
            cellHost.NativeTextField.Bind(nameof(cellHost.NativeTextField.StringValue), ConnectionModel.WaykDen, nameof(ConnectionModel.WaykDen.Host), continuousUpdate);
            // The negating transformer makes the host field enabled exactly when UseHostRepository
            // is false.
            cellHost.NativeTextField.Bind(nameof(cellHost.NativeTextField.Enabled), ConnectionModel, nameof(ConnectionModel.UseHostRepository), invalidIfEmptyOptions);
            rowHost.AddCell(cellHost);

            // Account Status
            var cellAccountStatusLabel = new UILabelCell(UIResources.lblAccountStatus, 250);
            rowAccountStatus.AddCell(cellAccountStatusLabel);

            var cellAccountStatus = new UILabelCell(string.Empty, 400);
            cellAccountStatus.NativeLabel.Alignment = NSTextAlignment.Left;
            cellAccountStatus.NativeLabel.Bind(nameof(cellAccountStatus.NativeLabel.StringValue), this, nameof(AccountStatus));
            rowAccountStatus.AddCell(cellAccountStatus);

            // Test Connection
            var colTestConnectionFiller = new UISpaceCell(250);
            rowTestConnection.AddCell(colTestConnectionFiller);

            var colTestConnection = new UIButtonCell(string.Empty, 200);
            // Toggles the validation: with no token it tries to validate, otherwise it clears the
            // validation. Either way, UpdateStatus then refreshes the label and the button title
            // to match the new token.
            colTestConnection.Activated += (senser, args) =>
            {
                if (string.IsNullOrEmpty(_tempValidationToken))
                {
                    ValidateAccount();
                }
                else
                {
                    InvalidateAccount();
                }
                UpdateStatus();
            };
            colTestConnection.NativeButton.Bind(nameof(colTestConnection.NativeButton.Title), this, nameof(ButtonTitle), null);
            rowTestConnection.AddCell(colTestConnection);

            return grid.GetView();
        }

        /// <summary>
        /// Derives both texts from the token alone: an empty token gives the not-validated message
        /// and the validate title, and a non-empty one gives the validated message and the clear
        /// title.
        /// </summary>
        void UpdateStatus()
        {
            // The validated message is a format string whose placeholder is filled with an empty
            // string.
            AccountStatus = string.IsNullOrEmpty(_tempValidationToken) ? MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, string.Empty);
            ButtonTitle = string.IsNullOrEmpty(_tempValidationToken) ? UIResources.butValidateWithWaykDen : UIResources.butClearValidation;
        }

        /// <summary>
        /// Uninitializes the connection's Wayk Den credential and forgets the token, which returns
        /// the page to the unvalidated state.
        /// </summary>
        void InvalidateAccount()
        {
            var credential = WaykDenManager.GetCredential(ConnectionModel.Connection.ID);
            credential.Uninit();

            _tempValidationToken = string.Empty;
        }

        /// <summary>
        /// The button reaches this only while the token is empty, so an invalid URL returns early
        /// and leaves the token empty.
        /// </summary>
        void ValidateAccount()
        {
            if (!Uri.TryCreate(ConnectionModel.WaykDen.Host, UriKind.Absolute, out var serverUri) ||
                (serverUri.Scheme != Uri.UriSchemeHttp && serverUri.Scheme != Uri.UriSchemeHttps))
            {
                var result = Managers.UIManager.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl);
                return;
            }

            // Uninit comes before Init so each attempt starts from a fresh credential instead of
            // an earlier session.
            var credential = WaykDenManager.GetCredential(ConnectionModel.Connection.ID);
            credential.Uninit();

            // Only WaykDenResponseException is caught. It is logged and reported, and the code
            // then falls through to the authentication check; any other exception leaves the
            // method.
            try
            {
                credential.Init(serverUri);
            }
            catch (Daldevel.WaykDen.WaykDenResponseException ex)
            {
                LogManager.LogDebug(ex.Message);

                var result = Managers.UIManager.ShowErrorMessage(MsgResources.UnableToConnectToWaykDenServer);
            }

            // The token is read back from the store only when authentication succeeded; otherwise
            // it stays empty and the status stays unvalidated.
            if (credential.IsAuthenticated)
            {
                var store = new TokenStore(ConnectionModel.Connection.ID);
                _tempValidationToken = store.Get();
            }
        }
    }
}
