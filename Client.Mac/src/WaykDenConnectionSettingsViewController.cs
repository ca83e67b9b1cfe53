/*
 * Builds the settings panel for a WaykDen connection in code. The panel holds a host field bound
 * to ConnectionModel.WaykDen, an account status line, and one button that either validates against
 * the server or clears the stored validation. Whether the account counts as validated depends only
 * on _token, which is read from a TokenStore keyed by the connection ID; RefreshButtonStatus
 * derives the status text and the button title from it. OnBeforeOKClick requires an absolute http
 * or https host. When the host was edited while no token is held, it also uninitializes the
 * connection's credential.
 */
using System;

using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.WaykDen;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using Foundation;
using Daldevel.WaykDen;
using Daldevel.WaykDen.Credentials;

namespace Daldevel.RemoteDesktopManager
{
    [EditorForTypeDescriptor(typeof(WaykDenConnectionTypeDescriptor))]
    public class WaykDenConnectionSettingsViewController : BaseSettingsViewController
	{
        #region Fields

        /// <summary>
        /// Status text shown through the AccountStatus binding.
        /// </summary>
        string _accountStatus;
        /// <summary>
        /// Host as it was when the view loaded; OnBeforeOKClick compares against it to detect an
        /// edit.
        /// </summary>
        string _host;
        /// <summary>
        /// Null or empty means the account is not validated; this drives the status text, the
        /// button title and what the button does.
        /// </summary>
        string _token;
        /// <summary>
        /// Starts empty so the title binding has a non-null value before RefreshButtonStatus runs.
        /// </summary>
        string _buttonTitle = string.Empty;
        #endregion

        #region Property

        [Export("AccountStatus")]
        string AccountStatus
        {
            get { return _accountStatus; }
            set
            {
                // nameof yields AccountStatus, which matches the Export name, so the notifications
                // reach the label bound in GetView.
                this.WillChangeValue(nameof(AccountStatus));
                this._accountStatus = value;
                this.DidChangeValue(nameof(AccountStatus));
            }
        }

        [Export("ButtonTitle")]
        string ButtonTitle
        {
            get { return _buttonTitle; }
            set
            {
                // Notifies under the key ButtonTitle, which the button title is bound to in
                // GetView.
                this.WillChangeValue(nameof(ButtonTitle));
                this._buttonTitle = value;
                this.DidChangeValue(nameof(ButtonTitle));
            }
        }

        #endregion

        #region Constructors

        public WaykDenConnectionSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public WaykDenConnectionSettingsViewController(NSCoder coder) : base(coder)
        {
        }

        public WaykDenConnectionSettingsViewController(IConnectionTypeDescriptor descriptor)
            : base(descriptor, "WaykDenConnectionSettings", NSBundle.MainBundle)
        {

        }

        /// <summary>
        /// Overridden without calling the base, so the view is assembled in code; the grid view is
        /// pinned to all four edges of a new BaseView.
        /// </summary>
        public override void LoadView()
        {
            NSView view = GetView();
            this.View = new BaseView();
            this.View.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0),
            });


            this.View.AddSubview(view);

            // The token is read before RefreshButtonStatus so that the first status and title
            // reflect any earlier validation.
            var tokenStore = new TokenStore(this.ConnectionModel.Connection.ID);
            this._token = tokenStore.Get();
            this.RefreshButtonStatus();
            // Snapshot of the saved host, taken before the user can edit the field.
            this._host = this.ConnectionModel.WaykDen.Host;
        }
        #endregion

        #region Base Overrides

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            if (string.IsNullOrEmpty(this.ConnectionModel.WaykDen.Host))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheHostIsRequired, false);
                return false;
            }

            Uri uriResult;
            if (!Uri.TryCreate(this.ConnectionModel.WaykDen.Host, UriKind.Absolute, out uriResult) || (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl, false);
                return false;
            }

            // The credential is uninitialized only when the host changed and there is no token;
            // with a token held, the earlier validation is left alone.
            if (this.ConnectionModel.WaykDen.Host != this._host)
            {
                if (string.IsNullOrEmpty(_token))
                {
                    WaykDenManager.GetCredential(this.ConnectionModel.Connection.ID).Uninit();
                }
            }

            return true;
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Each row is 32 high. A 250-wide label column and a 250-wide spacer keep the host field,
        /// status text and button lined up in the same column.
        /// </summary>
        private NSView GetView()
        {
            var grid = new UIGrid.UIGrid("WaykDenGridView");

            var box = grid.CreateBox(null);
            var serverRow = box.CreateRow(32, null);
            var statusRow = box.CreateRow(32, null);
            var buttonRow = box.CreateRow(32, null);
            var optionRow = box.CreateRow(32, null);

            // Continuous updates write each keystroke into WaykDen.Host, so OnBeforeOKClick and
            // AuthenticateWaykDen see the current text.
            NSObjectExtensions.BindingOptions hostOptions = new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true };

            NSObjectExtensions.BindingOptions enabledOptions = new NSObjectExtensions.BindingOptions();
            enabledOptions.ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName;

            UILabelCell labelServer = new UILabelCell(UIResources.lblHost, 250, true);
            serverRow.AddCell(labelServer);

            UITextFieldCell serverValue = new UITextFieldCell(400);

            serverValue.NativeTextField.Bind("value", this.ConnectionModel.WaykDen, "host", hostOptions);
            serverRow.AddCell(serverValue);

            UILabelCell labelStatus = new UILabelCell(UIResources.lblAccountStatus, 250, true);
            statusRow.AddCell(labelStatus);

            UILabelCell valueAccountStatus = new UILabelCell(string.Empty, 400, true);
            valueAccountStatus.NativeLabel.Alignment = NSTextAlignment.Left;
            valueAccountStatus.NativeLabel.Bind("value", this, nameof(AccountStatus), null);

            statusRow.AddCell(valueAccountStatus);


            UISpaceCell labelPadding = new UISpaceCell(250);
            buttonRow.AddCell(labelPadding);

            UIButtonCell buttonAccount = new UIButtonCell(String.Empty, 200, false);
            buttonAccount.Activated += ButtonAccount_Activated;

            // Bound by title, so RefreshButtonStatus changes the caption just by setting
            // ButtonTitle.
            buttonAccount.NativeButton.Bind(NSCell.TitleBinding, this, nameof(ButtonTitle), null);
            buttonRow.AddCell(buttonAccount);

            return grid.GetView();
        }

        private void RefreshButtonStatus()
        {
            // The validated message is formatted with an empty string as its argument.
            this.AccountStatus = string.IsNullOrEmpty(_token) ? MsgResources.TheAccountNotValidatedYet : string.Format(MsgResources.TheAccountHasBeenValidatedShouldWorkProperly, string.Empty);
            this.ButtonTitle = string.IsNullOrEmpty(_token) ? UIResources.butValidateWithWaykDen : UIResources.butClearValidation;
        }

        /// <summary>
        /// One button with two roles: it validates when there is no token and clears when there is
        /// one.
        /// </summary>
        private void ButtonAccount_Activated(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(_token))
            {
                this.AuthenticateWaykDen();
            }
            else
            {
                this.ClearValidation();
            }

            // Refreshes after either branch, including a failed validation, so the caption always
            // matches the current _token.
            this.RefreshButtonStatus();
        }

        private void ClearValidation()
        {
            WaykDenManager.GetCredential(this.ConnectionModel.Connection.ID).Uninit();
            _token = string.Empty;
        }

        /// <summary>
        /// Checks the host again here because the button can be pressed before OK runs its own
        /// check. An invalid host shows an error and leaves _token empty.
        /// </summary>
        private void AuthenticateWaykDen()
        {
            Uri uriResult;
            if (!Uri.TryCreate(this.ConnectionModel.WaykDen.Host, UriKind.Absolute, out uriResult) || (uriResult.Scheme != Uri.UriSchemeHttp && uriResult.Scheme != Uri.UriSchemeHttps))
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheHostRequiresAValidHttpOrHttpsUrl);
                return;
            }

            var waykDenCredential = WaykDenManager.GetCredential(this.ConnectionModel.Connection.ID);

            // The credential is reset before Init so that no earlier state carries over.
            waykDenCredential.Uninit();

            try
            {
                waykDenCredential.Init(uriResult, null);
            }
            catch (WaykDenResponseException ex)
            {
                Managers.LogManager.LogDebug(ex.Message);
                Kernel.UIService.ShowErrorMessage(MsgResources.UnableToConnectToWaykDenServer);
            }

            // The token is read only if authentication succeeded; otherwise _token stays empty, so
            // the button still offers validation.
            if (waykDenCredential.IsAuthenticated)
            {
                var tokenStore = new TokenStore(this.ConnectionModel.Connection.ID);
                _token = tokenStore.Get();
            }
        }
        #endregion

    }
}
