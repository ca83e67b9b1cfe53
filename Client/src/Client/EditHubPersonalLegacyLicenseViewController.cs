/*
 * Edits the serial of one data-source license in a dialog and checks it as it is typed. LoadView
 * builds a grid with a read-only ID, a text field bound to the licenseValue key, a status label, a
 * status image, a type image and an information label. Every set of LicenseValue calls
 * SetControlStates. The value can be set by binding updates, by LoadView or by Clear.
 * SetControlStates validates a temporary license built from the uppercased text, shows errors in
 * the label and refreshes the images, description and Clear button. Once a serial is valid, it is
 * copied into the edited license and the field is locked. OnBeforeOKClick runs three checks in
 * order, each showing its own messages: data validation, then the online registration check, then
 * a test for an unchanged serial. It saves only when the serial has changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utils;

using Daldevel.UIGrid;
using Daldevel.Utils;

using Foundation;

namespace Client
{
    public class EditHubPersonalLegacyLicenseViewController : BaseViewController
    {
        /// <summary>
        /// Chooses where a ValidateLicense error goes: Prompt shows a validation message, Label
        /// writes it into the status label under the field.
        /// </summary>
        private enum ValidationLicenseAction
        {
            Prompt,
            Label
        }

        /// <summary>
        /// True when the license arrived with no serial. ValidateData then requires one, while an
        /// existing license may be left blank.
        /// </summary>
        private readonly bool isNew;
        /// <summary>
        /// Serial as loaded, compared case-insensitively on OK to detect that nothing changed.
        /// </summary>
        private readonly string loadedSerial;
        private NSButton clearButton;
        /// <summary>
        /// Not readonly because Clear swaps in a fresh instance that keeps only the ID.
        /// </summary>
        private DataSourceLicense license;
        private UIMultiLineLabelCell licenseInformationLabel;
        private UILabelCell licenseStatusLabel;
        private UITextFieldCell licenseTextField;
        private UIImageCell licenseTypeImage;
        private UIImageCell licenseValidImage;

        public EditHubPersonalLegacyLicenseViewController(DataSourceLicense license)
        {
            this.license = license;
            this.loadedSerial = license.Serial;
            this.isNew = string.IsNullOrEmpty(license.Serial);
        }

        public override IEnumerable<NSControl> AdditionalDialogControls => new[] { clearButton };

        /// <summary>
        /// Returning false for "licenseValue" leaves the WillChangeValue/DidChangeValue pair in the
        /// setter as that key's only change notifications; every other key keeps automatic
        /// notification.
        /// </summary>
        [Export("automaticallyNotifiesObserversForKey:")]
        public static new bool AutomaticallyNotifiesObserversForKey(string key)
        {
            switch (key)
            {
                // Notification is manually managed, so we don't enter infinite bind loop with the NSTextField
                case "licenseValue":
                    return false;

                default:
                    return true;
            }
        }

        private string licenseValue;

        /// <summary>
        /// Exported so the binding's "self.licenseValue" key path reaches it. Because the binding
        /// updates continuously, the setter re-runs SetControlStates on each keystroke.
        /// </summary>
        [Export("licenseValue")]
        private string LicenseValue
        {
            get
            {
                return this.licenseValue;
            }
            set
            {
                this.WillChangeValue("licenseValue");
                this.licenseValue = value;
                this.DidChangeValue("licenseValue");
                
                this.SetControlStates();
            }
        }

        public override void LoadView()
        {
            View = new BaseView();

            var headerView = new HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.lblLicense;
            headerView.Image = ImageResources.RibbonRegisterVersionLarge;
            headerView.EmbedUnder(this.View);

            this.clearButton = new NSButton
            {
                Title = UIResources.lblClear,
                BezelStyle = NSBezelStyle.Rounded,
                Bordered = true,
                Font = NSFont.SystemFontOfSize(NSFont.SystemFontSize),
            };
            
            // The add and remove lambdas let EventSubscriptionHandler attach and later detach
            // Clear from the button.
            this.EventSubscriptionHandler.RegisterEventHandler(this.Clear, (eventHandler) => this.clearButton.Activated += eventHandler, (eventHandler) => this.clearButton.Activated -= eventHandler);
            
            var grid = new UIGrid(this.Class.Name);
            var box = grid.CreateBox(null);

            var idField = new UITextFieldCell(license.ID.ToString().ToUpperInvariant());
            idField.NativeTextField.Editable = false;
            
            box.CreateStandardRow(
                new UILabelCell(UIResources.lblID, 120f, true),
                idField,
                new UISpaceCell(16)
            );

            licenseTextField = new UITextFieldCell();
            // ContinuouslyUpdatesValue pushes each edit into LicenseValue at once rather than when
            // editing ends.
            licenseTextField.NativeTextField.Bind(new NSString("value"), this, new NSString("self.licenseValue"), new NSDictionary(NSBindingOption.ContinuouslyUpdatesValue, NSNumber.FromBoolean(true)));

            licenseValidImage = new UIImageCell(null, 16)
            {
                TopPadding = 8
            };
            
            box.CreateRow(27, 
                new UILabelCell(UIResources.lblLicense, 120f, true),
                licenseTextField,
                licenseValidImage
            );

            licenseStatusLabel = new UILabelCell(string.Empty, false)
            {
                TopPadding = 0,
            };

            licenseStatusLabel.NativeLabel.Alignment = NSTextAlignment.Left;
            licenseStatusLabel.NativeLabel.TextColor = NSColor.SystemRed;
            licenseStatusLabel.NativeLabel.ControlSize = NSControlSize.Small;

            box.CreateRow(17, 
                new UISpaceCell(120f),
                licenseStatusLabel       
            );


            licenseTypeImage = new UIImageCell(null, 48);
            this.licenseInformationLabel = new UIMultiLineLabelCell(string.Empty, 48)
            {
                TopPadding = 6f
            };

            // The spacer width is 120 minus the image width minus 8. Spacer, image and an 8-point
            // gap therefore span the same 120-point column as the labels above.
            box.CreateRow(60, 
                new UISpaceCell(120f - licenseTypeImage.Width - 8),
                licenseTypeImage,
                licenseInformationLabel
            );

            var boxSize = grid.GetMinimumSize();
            View.PreferredSize = new CGSize(500, boxSize.Height + 75);

            grid.EmbedUnder(this.View, headerView);

            // Assigning through the property, not the field, sends the change notification that
            // fills the bound text field.
            LicenseValue = license.Serial?.ToUpper();

            // firstLoad is needed because the setter's own call sees license.Serial already equal
            // to the loaded serial and would not lock the field. With true, a valid loaded serial
            // makes the field read-only.
            this.SetControlStates(true);
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            if (!ValidateData())
            {
                return false;
            }

            if (!ValidateRegistrationStatus())
            {
                return false;
            }

            // An unchanged serial closes the dialog as Cancel without saving. For example, a
            // loaded "abc" against "ABC" counts as unchanged. Returning false stops the normal OK
            // path.
            if (string.Equals(this.loadedSerial, LicenseValue, StringComparison.OrdinalIgnoreCase))
            {
                this.DialogHost?.Close(System.Windows.Forms.DialogResult.Cancel);
                return false;
            }
            
            // Stored uppercased; a null value becomes an empty string.
            license.Serial = StringUtils.NullToEmpty(LicenseValue).ToUpper();
            LicenseManager.SaveLicense(ConnectionManager.DataSource, license, UpsertAction.Manual);
                

            return true;
        }

        /// <summary>
        /// Replacing the license drops everything tied to the old serial except the ID. Editing is
        /// re-enabled because a valid serial had locked the field, and focus moves to the field.
        /// </summary>
        private void Clear(object sender, EventArgs args)
        {
            var id = license.ID;
            license = new DataSourceLicense { ID = id };

            this.LicenseValue = string.Empty;
            this.licenseTextField.NativeTextField.Editable = true;

            this.View.Window?.MakeFirstResponder(this.licenseTextField.NativeTextField);

            this.SetControlStates();
        }

        private void ProcessErrorMessage(ValidationLicenseAction action, string error)
        {
            switch (action)
            {
                case ValidationLicenseAction.Prompt:
                    UIManager.ShowValidationMessage(error);
                    break;
                case ValidationLicenseAction.Label:
                    this.licenseStatusLabel.NativeLabel.StringValue = error;
                    break;
            }
        }

        /// <summary>
        /// Validates with the Label action, so typing never raises message boxes. A valid serial
        /// that differs from the edited license, or any valid serial on first load, is copied into
        /// the edited license and locks the field until Clear.
        /// </summary>
        private void SetControlStates(bool firstLoad = false)
        {
            var dsLicense = new DataSourceLicense(StringUtils.NullToEmpty(this.LicenseValue).ToUpper());

            var isValid = this.ValidateLicense(dsLicense, ValidationLicenseAction.Label);
            if (isValid && (firstLoad || this.license.Serial != dsLicense.Serial))
            {
                this.license.Serial = dsLicense.Serial;
                this.licenseTextField.NativeTextField.Editable = false;
            }

            if (isValid)
            {
                this.licenseStatusLabel.NativeLabel.StringValue = string.Empty;
                this.licenseTypeImage.NativeImage.Image = dsLicense.LargeImage;
            }
            else
            {
                this.licenseTypeImage.NativeImage.Image = null;
            }

            // No status image while the serial is incomplete (still being typed); otherwise the
            // status image is shown even when invalid.
            this.licenseValidImage.NativeImage.Image = dsLicense.IsIncomplete ? null : dsLicense.GetStatusImage();

            var licenseDescription = dsLicense.ProductDescription;
            // The text is the product description, plus the calculated description for valid
            // non-module licenses, then an expiration line. License may be null, so its expiration
            // date is passed through ?.
            if (dsLicense.IsValid && !dsLicense.IsModule)
            {
                licenseDescription += Environment.NewLine;
                licenseDescription += dsLicense.GetCalculatedDescription();
            }

            licenseDescription += Environment.NewLine;
            licenseDescription += RegistrationManager.GetExpirationLabel(dsLicense.License?.ExpirationDate, dsLicense.IsSubscription, dsLicense.IsModule);

            this.licenseInformationLabel.NativeLabel.StringValue = licenseDescription;
            // Clear is enabled only while there is text.
            this.clearButton.Enabled = !string.IsNullOrEmpty(this.LicenseValue);
        }

        /// <summary>
        /// SerialNotValid and Expired share one message, and InvalidVerification gets its own. The
        /// three registered states pass, as does any status not listed, since the switch falls
        /// through to true.
        /// </summary>
        private bool ValidateRegistrationStatus()
        {
            var registrationResult = RegistrationManager.CheckRegistrationStatus(LicenseValue);

            switch (registrationResult)
            {
                case RegistrationStatus.SerialNotValid:
                case RegistrationStatus.Expired:
                    UIManager.ShowErrorMessage(MsgResources.YourSerialNumberIsNotValid, null);
                    return false;
                case RegistrationStatus.InvalidVerification:
                    UIManager.ShowErrorMessage(MsgResources.UnableToValidateSerialNumberOnlineInvalidVerification, null);
                    return false;
                case RegistrationStatus.AlreadyRegistered:
                case RegistrationStatus.WillExpire:
                case RegistrationStatus.IsRegistered:
                    break;
            }

            return true;
        }

        /// <summary>
        /// A blank serial fails only for a new license. Otherwise the serial goes through
        /// ValidateLicense with message prompts, and a failure is ignored on a development
        /// computer.
        /// </summary>
        private bool ValidateData()
        {
            if (string.IsNullOrWhiteSpace(LicenseValue))
            {
                if (isNew)
                {
                    UIManager.ShowValidationMessage(MsgResources.TheSerialIsRequired);
                    return false;
                }

                return true;
            }

            return ValidateLicense(new DataSourceLicense(LicenseValue)) || SystemManager.IsDevelopmentComputer;
        }

        private bool ValidateLicense(DataSourceLicense dataSourceLicense, ValidationLicenseAction action = ValidationLicenseAction.Prompt)
        {
            // Empty or incomplete input is not an error: the label is cleared silently, but the
            // result is still false.
            if (dataSourceLicense == null || dataSourceLicense.IsEmpty || dataSourceLicense.IsIncomplete)
            {
                this.licenseStatusLabel.NativeLabel.StringValue = string.Empty;
                return false;
            }

            if (!dataSourceLicense.IsValid)
            {
                this.ProcessErrorMessage(action, MsgResources.LicenseIsNotValid);
                return false;
            }

            // Only RemoteDesktopManager product licenses pass; any other product name is rejected.
            switch (dataSourceLicense.License.ProductName)
            {
                case ProductLicense.ProductNames.RemoteDesktopManager:
                    break;
                default:
                    this.ProcessErrorMessage(action, MsgResources.LicenseNotSupportedOrNotValid);
                    return false;
            }

            if (dataSourceLicense.License.IsFree)
            {
                this.ProcessErrorMessage(action, MsgResources.LicenseNotSupportedOrNotValid);
                return false;
            }

            // Expired subscriptions are always rejected. Other expired licenses fail only when the
            // free upgrade period after EndDate is over and the license is a RemoteDesktopManager
            // one.
            if (dataSourceLicense.IsExpired)
            {
                if (dataSourceLicense.IsSubscription)
                {
                    this.ProcessErrorMessage(action, MsgResources.LicenseIsExpired);
                    return false;
                }

                if (RegistrationManager.CheckFreeUpgradePeriodOver(dataSourceLicense.EndDate) && dataSourceLicense.IsRemoteDesktopManager)
                {
                    this.ProcessErrorMessage(action, MsgResources.LicenseIsExpired);
                    return false;
                }
            }

            var licensesInEngine = (EngineCurrencyManager.DataSourceEngine.Licenses);
            // Serials are compared with ==, so the match is case-sensitive. Skipping the edited
            // license's own ID, which Clear keeps, lets it keep its current serial without
            // counting as a duplicate.
            if (licensesInEngine.Any(l => l.Serial == dataSourceLicense.Serial && l.ID != this.license.ID)) // true if the license already exists
            {
                this.ProcessErrorMessage(action, MsgResources.LicenseAlreadyExists);
                return false;
            }
            
            return true;
        }
    }
}
