/*
 * Builds the one-time-password editor for a connection as a grid of rows whose controls are
 * Cocoa-bound to key paths on this controller, so edits flow straight through to the connection
 * model. A source-mode dropdown decides which rows are shown: a credential picker, a private-vault
 * picker, a manual code field, or the group of key, account, issuer, time-step, digit and
 * algorithm rows. An observer registered at the end of LoadView re-runs the visibility logic
 * whenever the mode changes, and once right away. The browse buttons open a credential chooser
 * over the matching engine's OTP entries and write the chosen ID back to the model. The
 * recovery-codes button edits the codes in a sheet, and Release detaches the button handlers added
 * while loading.
 */
using System;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionOTPViewController : ConnectionModelViewController
    {
        /// <summary>
        /// Width of every label and spacer cell, so all controls in the box start at the same
        /// horizontal position.
        /// </summary>
        private const int LabelWidth = 250;
        private const int DefaultRowWidth = 300;

        /// <summary>
        /// Row holding the credential popup and its browse button; shown only when the source mode
        /// is Credential.
        /// </summary>
        private UIRow _dropdownSource;
        private UIButtonCell _buttonBrowseCred;

        /// <summary>
        /// Row holding the private-vault popup and its browse button; shown only when the source
        /// mode is PrivateVault.
        /// </summary>
        private UIRow _dropdownPrivateVault;
        /// <summary>
        /// Rows returned by BuildOtpComponentsRows, shown or hidden together when the source mode
        /// is or is not OTP.
        /// </summary>
        private UIRow[] _cellOtp;
        private UIButtonCell _buttonBrowsePrivateVaultCred;
        private UIRow _dropProfile;
        private UIRow _manualCodeRow;
        /// <summary>
        /// Kept as a field, unlike most cells, so Release can unsubscribe its Activated handler.
        /// </summary>
        private UIButtonCell _buildRecoveryCodesButton;

        public ConnectionOTPViewController() : base()
        {
            
        }
        
        public override void LoadView()
        {
            // Create the main grid.
            var _grid = new UIGrid.UIGrid(this.Class.Name);

            // Create a box.
            var _box = _grid.CreateBox(UIResources.gbOneTimePassword);

            // Binding options with a null placeholder.
            var bindingOptionsWithNull = new NSObjectExtensions.BindingOptions
            {
                NullPlaceholder = "None"
            };

            // Create a dropdown.
            var _dropdown = new UIPopUpButtonCell(DefaultRowWidth);
            // The selected tag drives OtpSourceMode, the same key that the observer at the end of
            // LoadView watches to switch row visibility.
            _dropdown.NativeButton.Bind(ConnectionConstants.SelectedTagString, this, ConnectionConstants.OtpSourceMode,null);
            _dropdown.NativeButton.Bind("MenuItems", this, "AvailableCredentialSourceModes", null);
            _dropdown.NativeButton.Bind(ConstantsCocoaBindingItem.Enabled, this, ConstantsCocoaBindingItem.Enabled, null);

            // Add dropdown to the grid.
            _box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblSource, LabelWidth, true), _dropdown });

            // Create the popup button.
            var _popupCredential = new UIPopUpButtonCell { RightPadding = 1 };
            _popupCredential.NativeButton.Bind(ConnectionConstants.SelectedTagString, this, ConnectionConstants.OtpCredentialId, null);
            // Uses the options carrying the "None" null placeholder, unlike the source dropdown,
            // which passes no options.
            _popupCredential.NativeButton.Bind("MenuItems", this, ConnectionConstants.AvailableCredentials, bindingOptionsWithNull);
            _popupCredential.NativeButton.Bind(ConstantsCocoaBindingItem.Enabled, this, ConstantsCocoaBindingItem.Enabled, null);

            // Create button to open connection window.
            _buttonBrowseCred = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), false);
            // Subscribed here and removed in Release; the null check there covers the case where
            // LoadView never ran.
            _buttonBrowseCred.Activated += BuildDropdownBrowseDataSourceCredAction;

            // Add to row.
            _dropdownSource = _box.CreateStandardRow(new UICell[] { new UISpaceCell(LabelWidth), _popupCredential, _buttonBrowseCred });

            // Credential vault
            var _popupPrivateVaultCredential = new UIPopUpButtonCell { RightPadding = 1 };
            _popupPrivateVaultCredential.NativeButton.Bind(ConnectionConstants.SelectedTagString, this, ConnectionConstants.PrivateVaultCredential, null);
            _popupPrivateVaultCredential.NativeButton.Bind("MenuItems", this, ConstantsCocoaBindingItem.DefaultAvailableConnectionsPrivateVault, bindingOptionsWithNull);
            _popupPrivateVaultCredential.NativeButton.Bind(ConstantsCocoaBindingItem.Enabled, this, ConstantsCocoaBindingItem.Enabled, null);

            // Create button to open connection window.
            _buttonBrowsePrivateVaultCred = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), false);
            _buttonBrowsePrivateVaultCred.Activated += BuildPrivateVaultBrowseDataSourceCredAction;

            // Add to row.
            _dropdownPrivateVault = _box.CreateStandardRow(new UICell[] { new UISpaceCell(LabelWidth), _popupPrivateVaultCredential, _buttonBrowsePrivateVaultCred });

            // Create a text field.
            var _labelOverwrite = new UITextFieldCell();
            // ContinuouslyUpdatesValue pushes every keystroke into OtpValue instead of waiting for
            // editing to end.
            _labelOverwrite.NativeTextField.Bind(ConstantsControlEvent.CellValue, this, ConnectionConstants.OtpValue, new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true });
            _manualCodeRow = _box.CreateStandardRow(new UICell[] { new UISpaceCell(LabelWidth), _labelOverwrite });

            // Add to grid rows.
            _cellOtp = BuildOtpComponentsRows(_box);

            // Create a popup button.
            var _comboMode = new UIPopUpButtonCell(DefaultRowWidth);
            _comboMode.NativeButton.Bind(ConnectionConstants.SelectedTagString, this, ConnectionConstants.CombineMode, null);
            _comboMode.NativeButton.Bind("MenuItems", this, "AvailableDynamicEntryCombineMode", null);
            _comboMode.NativeButton.Bind(ConstantsCocoaBindingItem.Enabled, this, ConstantsCocoaBindingItem.Enabled, null);

            // Add popup button to the grid.
            _dropProfile = _box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblCombineMode, LabelWidth, true), _comboMode });

            // Grid Needs to be set as a view.
            View = new BaseView(new CoreGraphics.CGRect(0, 0, 800, 300));

            // Set a scrollview to the view with the grid.
            var _scroll = _grid.EmbedUnder(View);
            
            // The Initial option fires OtpSourceModeChanged immediately, so rows start with the
            // right visibility. This call must stay after every row field is assigned, because the
            // handler dereferences all of them.
            ObservingHandler.StartObserving(this, ConnectionConstants.OtpSourceMode, NSKeyValueObservingOptions.Initial,
                OtpSourceModeChanged);
        }

        /// <summary>
        /// Does nothing and returns false when the base refuses to release; otherwise it unhooks
        /// the three button handlers, skipping any whose button was never created.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            if (_buttonBrowseCred != null)
            {
                _buttonBrowseCred.Activated -= BuildDropdownBrowseDataSourceCredAction;
            }			

            if (_buttonBrowsePrivateVaultCred != null)
            {
                _buttonBrowsePrivateVaultCred.Activated -= BuildPrivateVaultBrowseDataSourceCredAction;
            }

            if (_buildRecoveryCodesButton != null)
            {
                _buildRecoveryCodesButton.Activated -= BuildRecoveryCodesButtonOnActivated;
            }

            return true;
        }

        /// <summary>
        /// Opens the credential chooser over the data-source engine's OTP entries. A null result
        /// leaves the model unchanged; otherwise the chosen connection's ID is stored as a string.
        /// </summary>
        private void BuildDropdownBrowseDataSourceCredAction(object sender, EventArgs e)
        {
            Connection connection = Kernel.ActionService.BrowseCredentials(EngineCurrencyManager.DataSourceEngine.OTPEntries);

            if (connection != null)
            {
                ConnectionModel.OTP.ConnectionID = connection.ID.ToString();
            }
        }        
        
        /// <summary>
        /// Same flow as the data-source browse, but over the private-vault engine's entries; both
        /// write to the same ConnectionModel.OTP.ConnectionID.
        /// </summary>
        private void BuildPrivateVaultBrowseDataSourceCredAction(object sender, EventArgs e)
        {
            Connection connection = Kernel.ActionService.BrowseCredentials(EngineCurrencyManager.PrivateVaultEngine.OTPEntries);

            if (connection != null)
            {
                ConnectionModel.OTP.ConnectionID = connection.ID.ToString();
            }
        }

        /// <summary>
        /// Creates seven rows in a fixed order (key, account, recovery-codes button, issuer, time
        /// step, code size, hash algorithm) and returns them as an array for group visibility
        /// toggling.
        /// </summary>
        private UIRow[] BuildOtpComponentsRows(UIBox box)
        {
            var rows = new System.Collections.Generic.List<UIRow>();

            var bindingOptionsWithNullContinuous = new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true };

            // The password view shows its reveal toggle but hides the option button; its text
            // field binds to SecretKey with continuous updates.
            var secretKeyCell = new UIPasswordViewCell(DefaultRowWidth) { NativePasswordView = { ShowToggleButton = true, ShowOptionButton = false } };
            secretKeyCell.NativePasswordView.TextField.Bind(ConstantsControlEvent.CellValue, this, ConnectionConstants.SecretKey, bindingOptionsWithNullContinuous);
            rows.Add(box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblKey, LabelWidth, true), secretKeyCell }));

            var accountCell = new UITextFieldCell(DefaultRowWidth);
            accountCell.NativeTextField.Bind(ConstantsControlEvent.CellValue, this, ConnectionConstants.Account, bindingOptionsWithNullContinuous);
            rows.Add(box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblAccount, LabelWidth, true), accountCell }));

            _buildRecoveryCodesButton = new UIButtonCell(UIResources.butRecoveryCodes, false);
            _buildRecoveryCodesButton.Activated += BuildRecoveryCodesButtonOnActivated;
            rows.Add(box.CreateStandardRow(new UICell[] { new UISpaceCell(LabelWidth), _buildRecoveryCodesButton }));

            var issuerCell = new UITextFieldCell(DefaultRowWidth);
            issuerCell.NativeTextField.Bind(ConstantsControlEvent.CellValue, this, ConnectionConstants.Issuer, bindingOptionsWithNullContinuous);
            rows.Add(box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblApplication, LabelWidth, true), issuerCell }));

            // The numeric field and the stepper both bind to Timestep, so either control edits the
            // same value; both are given the bounds 15 and 999999. Only the field's binding goes
            // through NullToZeroTransformer.
            var timeStepCell = new UINumFieldCell(70, 15, 999999) { RightPadding = 1 };
            timeStepCell.NativeTextField.Bind(ConstantsControlEvent.CellValue, this, ConnectionConstants.Timestep, new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
            var timeStepStepper = new UIStepperCell(15, 999999);
            timeStepStepper.NativeStepper.Bind(ConstantsControlEvent.CellValue, this, ConnectionConstants.Timestep, null);
            var l = new UILabelCell(UIResources.lblSeconds, false) { NativeLabel = { Alignment = NSTextAlignment.Left } };
            rows.Add(box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblTimeStep, LabelWidth, true), timeStepCell, timeStepStepper, l }));

            var codeSizeCell = new UIPopUpButtonCell(DefaultRowWidth);
            codeSizeCell.NativeButton.Bind(ConnectionConstants.SelectedTagString, this, ConnectionConstants.CodeDigits, null);
            codeSizeCell.NativeButton.Bind("MenuItems", this, ConnectionConstants.OtpCodeDigitsAvailable, null);
            codeSizeCell.NativeButton.Bind(ConstantsCocoaBindingItem.Enabled, this, ConstantsCocoaBindingItem.Enabled, null);
            rows.Add(box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblCodeSize, LabelWidth, true), codeSizeCell }));

            var codeAlgorithmCell = new UIPopUpButtonCell(DefaultRowWidth);
            codeAlgorithmCell.NativeButton.Bind(ConnectionConstants.SelectedTagString, this, ConnectionConstants.CodeAlgorithm, null);
            codeAlgorithmCell.NativeButton.Bind("MenuItems", this, ConnectionConstants.OtpCodeAlgorithmAvailable, null);
            codeAlgorithmCell.NativeButton.Bind(ConstantsCocoaBindingItem.Enabled, this, ConstantsCocoaBindingItem.Enabled, null);
            rows.Add(box.CreateStandardRow(new UICell[] { new UILabelCell(UIResources.lblHashAlgorithm, LabelWidth, true), codeAlgorithmCell }));
            
            return rows.ToArray();
        }

        /// <summary>
        /// Each mode-specific row is visible only for its own mode, while the combine-mode row is
        /// hidden only for NoUsername. For example, with SourceMode OTP the seven component rows
        /// and the combine-mode row show, and the credential, vault and manual rows hide.
        /// </summary>
        private void OtpSourceModeChanged()
        {
            _dropdownSource.Visible = ConnectionModel.Connection.OTP.SourceMode == CredentialSourceMode.Credential;
            _dropdownPrivateVault.Visible = ConnectionModel.Connection.OTP.SourceMode == CredentialSourceMode.PrivateVault;
            _manualCodeRow.Visible = ConnectionModel.Connection.OTP.SourceMode == CredentialSourceMode.Manual;
            _cellOtp.ForEach(i => i.Visible = ConnectionModel.Connection.OTP.SourceMode == CredentialSourceMode.OTP);
            _dropProfile.Visible = !(ConnectionModel.Connection.OTP.SourceMode == CredentialSourceMode.NoUsername);
        }

        /// <summary>
        /// Opens a sheet seeded with the connection's current recovery codes. Only an OK result
        /// copies the edited codes back; any other result leaves the metadata untouched.
        /// </summary>
        private void BuildRecoveryCodesButtonOnActivated(object sender, EventArgs e)
        {
            var recoveryCodesViewController = new RecoveryCodesViewController(ConnectionModel.Connection.MetaInformation.OTPRecoveryCodes);

            if (DialogHelper.RunSheetForController(recoveryCodesViewController) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            ConnectionModel.Connection.MetaInformation.OTPRecoveryCodes = recoveryCodesViewController.RecoveryCodes;
        }
    }
}
