/*
 * Four settings view controllers each edit one kind of connection. EditorForTypeDescriptor ties
 * each to a connection type descriptor, and each builds an AppKit form with the UIGrid helper.
 * Every control is tied through Cocoa bindings to key paths under connectionModel, so edits reach
 * the model through key-value coding rather than through event code. Each constructor passes the
 * current UI engine and the descriptor to BaseSettingsViewController. Each LoadView calls
 * base.LoadView first, so View exists before a grid is embedded under it. Only the ProtonPass form
 * has code beyond binding: a browse action that picks an account, and an OK hook that clears it.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager.Business;
using Security;
using Services;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Shows a stored passkey's relying party id and display name in two disabled fields. The
    /// display name goes through the exported DisplayName property rather than a direct key path.
    /// </summary>
    [EditorForTypeDescriptor(typeof(PasskeyCredentialResolverConnectionTypeDescriptor))]
    public class PasskeySettingsViewController : BaseSettingsViewController
    {
        /// <summary>
        /// The constructor only forwards its arguments. The engine is read from
        /// EngineCurrencyManager.CurrentUIEngine when the controller is constructed.
        /// </summary>
        public PasskeySettingsViewController(IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor)
        {

        }

        /// <summary>
        /// Export registers the property under the Objective-C key displayName. That registration
        /// is what lets the self.displayName key path in BuildUIGrid reach this private C#
        /// property.
        /// </summary>
        [Export("displayName")]
        string DisplayName
        {
            get
            {
                // The getter creates PasskeyOtherUI on first read so the binding never
                // dereferences null; the setter relies on this, since it assumes the object
                // already exists.
                if (this.ConnectionModel.Connection.Credentials.PasskeyOtherUI == null)
                    this.ConnectionModel.Connection.Credentials.PasskeyOtherUI = new PasskeyOtherUI();
                return this.ConnectionModel.Connection.Credentials.PasskeyOtherUI.DisplayName;
            }

            set
            {
                // Manual KVO notifications are needed because this property is not backed by an
                // observable native object; without them the bound text field would not refresh.
                this.WillChangeValue("displayName");
                // Writes through to the PasskeyOtherUI object that the getter creates when it is
                // missing. The bound field is disabled, so this runs only when something else sets
                // the key.
                this.ConnectionModel.Connection.Credentials.PasskeyOtherUI.DisplayName = value;
                this.DidChangeValue("displayName");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            // BuildUIGrid embeds the grid under View, so it can only run after base.LoadView has
            // produced the view.
            var grid = BuildUIGrid();

            // The view's preferred size follows the grid's measured minimum, so adding rows
            // resizes the panel.
            var size = grid.GetMinimumSize(false, false);

            View.PreferredSize = new CoreGraphics.CGSize(size.Width, size.Height);
        }

        /// <summary>
        /// Builds one untitled box with two label-and-field rows, with labels 200 wide and fields
        /// 300 wide. It embeds the grid under View and returns it so LoadView can measure its
        /// minimum size.
        /// </summary>
        UIGrid.UIGrid BuildUIGrid()
        {
            BindingOptions options = new BindingOptions();
            // One options object is shared by both value bindings.
            options.ContinuouslyUpdatesValue = true;

            // The grid is named after this controller's Objective-C class name, as in every form
            // here.
            var grid = new UIGrid.UIGrid(this.Class.Name);

            var box = grid.CreateBox(false);

            var cellWebsite = new UITextFieldCell(300);
            // The website field reads credentials.passkeyRpID directly through connectionModel.
            // The display name field reads it through the exported property instead.
            cellWebsite.NativeTextField.Bind("value", this, "self.connectionModel.credentials.passkeyRpID", options);
            // Both passkey fields are display only; the values come from the stored passkey and
            // are not edited here.
            cellWebsite.Enabled = false;

            box.CreateStandardRow(
                    new UILabelCell(UIResources.lblWebsite, 200, true),
                    cellWebsite);

            var cellDisplayName = new UITextFieldCell(300);
            cellDisplayName.NativeTextField.Bind("value", this, "self.displayName", options);
            cellDisplayName.Enabled =  false;

            box.CreateStandardRow(
                new UILabelCell(UIResources.lblDisplayName, 200, true),
                cellDisplayName);

            grid.EmbedUnder(View);

            return grid;
        }
    }
    /// <summary>
    /// Edits how a ProtonPass credential is resolved: a user name, a password, an always-ask flag,
    /// an account chosen by browsing, an always-prompt flag and an extra password. Most enabled
    /// states are driven by two flags through negated bindings. BrowseAccounts and OnBeforeOKClick
    /// are the only places where code writes the account id and name.
    /// </summary>
    [EditorForTypeDescriptor(typeof(ProtonPassCredentialResolverConnectionTypeDescriptor))]
    public class ProtonPassCredentialSettingsViewController : BaseSettingsViewController
    {
        public ProtonPassCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor)
        {

        }

        public override void LoadView()
        {
            base.LoadView();

            // Sets a starting size before the grid exists. BuildUIGrid replaces it with the
            // measured size.
            View.PreferredSize = new CoreGraphics.CGSize(650, 125);

            BuildUIGrid();
        }

        /// <summary>
        /// Returning false rejects the OK. Returning true lets it proceed after the account fields
        /// have been adjusted.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            // Base validation runs first; if it rejects, nothing here is touched.
            if (!base.OnBeforeOKClick())
                return false;


            // When the list is always shown at connect time, a fixed account would be ignored, so
            // the stored id and name are cleared before saving to avoid keeping a stale selection.
            if (this.ConnectionModel.Credentials.ProtonPassAlwaysPromptWithList)
            {
                this.ConnectionModel.Credentials.ProtonPassAccountId = string.Empty;
                this.ConnectionModel.Credentials.ProtonPassAccountName = string.Empty;
            }

            return true;
        }

        /// <summary>
        /// Handler for the browse button; sender and e are not used. It first checks the entry's
        /// fields and chooses where the credentials come from. It may swap in an in-memory or
        /// prompted password, then runs the selection sheet. It changes the model only when a
        /// result is OK and an account was chosen.
        /// </summary>
        private void BrowseAccounts(object sender, EventArgs e)
        {
            // Only checks that a user name exists when the entry's own credentials are used; with
            // account settings the name comes from the user settings below.
            if (!CanLoginFromControls())
            {
                return;
            }

            string userName;
            string password;
            string otp;

            // Account settings are used only when the entry asks for them and policy does not
            // disable them; otherwise the entry's own fields supply the credentials.
            if (this.ConnectionModel.Credentials.ProtonPassUseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                // Account settings are loaded from the save location named in the current user
                // settings. The same location is used when they are loaded again after the dialog.
                var userSettings =  MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.ProtonPassSaveLocation);

                // An empty stored user name opens the account settings dialog; cancelling stops
                // the browse.
                if (string.IsNullOrEmpty(userSettings.ProtonPassUsername))
                {
                    if (!Kernel.UIService.ShowMyAccountSettings(this.Engine, MyAccountSettingsType.ProtonPass))
                    {
                        return;
                    }

                    userSettings = MyAccountSettingsManager.GetUserSettings(this.Engine, this.Engine.Context.UserSettings.ProtonPassSaveLocation);
                }

                // The values are read from the settings object, fetched again after the dialog so
                // edits made in that dialog are reflected here.
                userName = userSettings.ProtonPassUsername;
                password = userSettings.ProtonPassPassword;
                otp = userSettings.ProtonPassExtraPassword;

                if (userSettings.ProtonPassKeepPasswordInMemory)
                {
                    if (!InMemoryFieldManager.SetupInMemoryFields(this.Engine, this.ConnectionModel.Connection))
                    {
                        return;
                    }

                    // With keep-in-memory on, the stored settings password is replaced by the
                    // value held in memory for this key; setup failing or being cancelled aborts
                    // the browse.
                    password = InMemoryFieldManager.GetInMemoryFieldValue("03CD87A3-9194-4BB5-850E-69EAD9579A8A");
                }
            }
            else
            {
                userName = this.ConnectionModel.Credentials.ProtonPassUsername;
                password = this.ConnectionModel.Credentials.ProtonPassPassword;
                otp = this.ConnectionModel.Credentials.ProtonPassExtraPassword;
            }

            // Always-ask overrides whatever password was found above; an empty or cancelled prompt
            // stops the browse.
            if (this.ConnectionModel.Credentials.ProtonPassAlwaysAskPassword)
            {
                password = Kernel.UIService.ShowLoginPassword(StaticResources.ProtonPass, ImageResources.GetSvgLargeImage("ProtonPass"));

                if (string.IsNullOrEmpty(password))
                {
                    return;
                }
            }

            // The sheet receives the resolved user name, password and extra password. The extra
            // password is passed as found and may be empty.
            SelectProtonPassEntryViewController entryPassController = new SelectProtonPassEntryViewController(Engine, userName, password, otp);

            // The controller is released in finally so it is freed whether the sheet returns OK,
            // is cancelled, or throws; its CurrentAccount is still read afterwards.
            try
            {
                // Any result other than OK returns at once. The finally block still runs and
                // releases the controller first.
                if (DialogHelper.RunSheetForController(entryPassController, true) != System.Windows.Forms.DialogResult.OK)
                    return;
            }
            finally
            {
                entryPassController.Release();
            }

            // OK without a chosen account leaves the stored account unchanged.
            if (entryPassController.CurrentAccount == null) return;

            // Only the id and the name are copied. Through its binding, the read-only account
            // field then shows the new name.
            var account = entryPassController.CurrentAccount;

            this.ConnectionModel.Credentials.ProtonPassAccountId = account.Id;
            this.ConnectionModel.Credentials.ProtonPassAccountName = account.Name;
        }

        /// <summary>
        /// Builds a single untitled box with six rows in this order: account-settings checkbox,
        /// user name, password, always-ask, account with browse, always-prompt, extra password. Two
        /// options objects are used: option gives continuous value updates, and noton negates the
        /// flags used for enabled bindings. Example: with protonPassUseMyAccountSettings true, the
        /// user name, password, always-ask and extra password controls are disabled. Only the
        /// account row and always-prompt stay usable.
        /// </summary>
        void BuildUIGrid()
        {
            BindingOptions option = new BindingOptions();
            option.ContinuouslyUpdatesValue = true;

            // Negating transformer: fields bound with it are disabled while the bound flag is
            // true.
            BindingOptions noton = new BindingOptions();
            noton.ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName;

            var grid = new UIGrid.UIGrid(this.Class.Name);

            var box = grid.CreateBox(false);

            var cellOption = new UICheckBoxCell(UIResources.lblUseMyAccountSettings);
            // Checkbox bindings pass null options and so use plain value binding with no
            // transformer.
            cellOption.NativeButton.Bind("value", this, "self.connectionModel.credentials.protonPassUseMyAccountSettings", null);

            box.CreateCheckboxRow(
                new UISpaceCell(200),
                cellOption);

            var cellUserName = new UITextFieldCell(250);
            cellUserName.NativeTextField.Bind("value", this, "self.connectionModel.credentials.protonPassUsername", option);
            // With the negating transformer, the field is enabled exactly when
            // protonPassUseMyAccountSettings is false.
            cellUserName.NativeTextField.Bind("enabled", this, "self.connectionModel.credentials.protonPassUseMyAccountSettings", noton);

            box.CreateStandardRow(
                new UILabelCell(UIResources.lblUserName, 200, true),
                cellUserName);

            var cellPassword = new UIPasswordViewCell(Engine, 250);
            cellPassword.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.credentials.protonPassPassword", option);
            // This binding is on the password view itself, not its inner text field, while the
            // value binding above is on the text field.
            cellPassword.NativePasswordView.Bind("enabled", this, "self.connectionModel.credentials.protonPassUseMyAccountSettings", noton);
            // Second enabled binding: the password view is enabled only when both account settings
            // and always-ask are off.
            cellPassword.NativePasswordView.Bind("enabled2", this, "self.connectionModel.credentials.protonPassAlwaysAskPassword", noton);
            // The option button is hidden here and the toggle is shown. The secret-code form shows
            // both.
            cellPassword.NativePasswordView.ShowOptionButton = false;
            cellPassword.NativePasswordView.ShowToggleButton = true;

            box.CreateStandardRow(
                new UILabelCell(UIResources.lblPassword, 200, true),
                cellPassword);

            var cellAlwaysPassword = new UICheckBoxCell(UIResources.lblAlwaysAskForPassword);
            cellAlwaysPassword.NativeButton.Bind("value", this, "self.connectionModel.credentials.protonPassAlwaysAskPassword", null);
            cellAlwaysPassword.NativeButton.Bind("enabled", this, "self.connectionModel.credentials.protonPassUseMyAccountSettings", noton);

            box.CreateCheckboxRow(
                new UISpaceCell(200),
                cellAlwaysPassword);

            var cellAccount = new UITextFieldCell(250);
            cellAccount.NativeTextField.Bind("value", this, "self.connectionModel.credentials.protonPassAccountName", option);
            // The account name is filled only through the browse button, so the field is
            // read-only.
            cellAccount.NativeTextField.Editable = false;
            cellAccount.NativeTextField.Enabled = false;
            cellAccount.RightPadding = 1;

            // Browse Button
            UIButtonCell butBrowse = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            butBrowse.NativeButton.ToolTip = UIResources.butBrowseMac;
            // The browse button hides when always-prompt is on, since a fixed account is then
            // cleared on OK.
            butBrowse.NativeButton.Bind("hidden", this, "self.connectionModel.credentials.protonPassAlwaysPromptWithList", null);

            // The click handler is wired through EventSubscriptionHandler, which is given both the
            // attach and the detach lambda for Activated.
            EventSubscriptionHandler.RegisterEventHandler(BrowseAccounts,
                h => butBrowse.NativeButton.Activated += h,
                h => butBrowse.NativeButton.Activated -= h);

            // The row holds the label, the read-only account field and the browse button side by
            // side.
            box.CreateStandardRow(
                new UILabelCell(UIResources.lblAccount, 200, true),
                cellAccount, butBrowse);

            var cellAlwaysPrompt = new UICheckBoxCell(UIResources.lblAlwaysPromptWithList);
            cellAlwaysPrompt.NativeButton.Bind("value", this, "self.connectionModel.credentials.protonPassAlwaysPromptWithList", null);

            // The always-prompt checkbox has no enabled binding, so it stays usable whatever the
            // other flags hold.
            box.CreateCheckboxRow(
                new UISpaceCell(200),
                cellAlwaysPrompt);

            var cellExtraPassword = new UITextFieldCell(250);
            cellExtraPassword.NativeTextField.Bind("value", this, "self.connectionModel.credentials.protonPassExtraPassword", option);
            // The extra password field is disabled when account settings are on. This matches
            // BrowseAccounts, which in that case reads the extra password from the user settings
            // instead of this field.
            cellExtraPassword.NativeTextField.Bind("enabled", this, "self.connectionModel.credentials.protonPassUseMyAccountSettings", noton);

            box.CreateStandardRow(
                new UILabelCell(UIResources.lblExtraPassword, 200, true),
                cellExtraPassword);

            grid.EmbedUnder(View);

            // Overrides the fixed 650 by 125 size set in LoadView with the grid's measured minimum
            // size.
            View.PreferredSize = grid.GetMinimumSize(false, false);
        }

        /// <summary>
        /// Returns true when the entry has a user name or protonPassUseMyAccountSettings is set.
        /// Example: an empty user name with the checkbox off shows TheUserNameIsRequired and
        /// returns false, and BrowseAccounts then stops. The policy flag is not consulted here.
        /// </summary>
        bool CanLoginFromControls()
        {
            // The user name is required only when the entry's own credentials are used.
            if (string.IsNullOrEmpty(this.ConnectionModel.Credentials.ProtonPassUsername) && !this.ConnectionModel.Credentials.ProtonPassUseMyAccountSettings)
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.TheUserNameIsRequired);
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Shows a single password row bound to credentials.password, with the option and toggle
    /// buttons both visible. LABEL_WIDTH and PASSWORD_WIDTH set the two column widths.
    /// </summary>
    [EditorForTypeDescriptor(typeof(SecretCodeCredentialResolverConnectionTypeDescriptor))]
    public class SecretCodeCredentialSettingsViewController : BaseSettingsViewController
    {
        private const int LABEL_WIDTH = 200;
        private const int PASSWORD_WIDTH = 320;

        public SecretCodeCredentialSettingsViewController(IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor)
        {

        }

        public override void LoadView()
        {
            base.LoadView();
            var grid = new UIGrid.UIGrid(this.Class.Name);

            var box = grid.CreateBox(false);

            var cellPassword = new UIPasswordViewCell(Engine, PASSWORD_WIDTH);
            // The options object is built inline, since this is the form's only binding.
            cellPassword.NativePasswordView.TextField.Bind("value", this, "self.connectionModel.credentials.password", new BindingOptions { ContinuouslyUpdatesValue = true });
            cellPassword.NativePasswordView.ShowOptionButton = true;
            cellPassword.NativePasswordView.ShowToggleButton = true;

            box.CreateStandardRow(
                new UILabelCell(UIResources.lblPassword, LABEL_WIDTH, true),
                cellPassword);

            // The size is fixed at 700 by 600 and set before the grid is embedded. It is not taken
            // from the grid's measured minimum as in the passkey form.
            View.PreferredSize = new CoreGraphics.CGSize(700, 600);

            grid.EmbedUnder(View);
        }
    }

    /// <summary>
    /// A data entry form with two titled boxes, general details and FFL dealer contact, whose
    /// fields are bound under connectionModel.dataEntry. Each field also binds its editable or
    /// enabled state to isEditable. All value bindings share one options object with continuous
    /// updates.
    /// </summary>
    [EditorForTypeDescriptor(typeof(DataEntryFireArmConnectionTypeDescriptor))]
    public class FireArmDataEntryViewController : BaseSettingsViewController
    {
        private const int LABEL_WIDTH = 200;
        private const int TEXTFIELD_WIDTH = 320;

        public FireArmDataEntryViewController(IConnectionTypeDescriptor descriptor) : base(EngineCurrencyManager.CurrentUIEngine, descriptor)
        {
           
        }

        public override void LoadView()
        {
            // Continuous updates push each keystroke into the model instead of waiting for the
            // field to end editing.
            var options = new BindingOptions();
            options.ContinuouslyUpdatesValue = true;

            // The options object is only a local value, so building it before base.LoadView has no
            // effect on the view.
            base.LoadView();

            var grid = new UIGrid.UIGrid(this.Class.Name);

            // CreateBox is given a title here, whereas the other forms create untitled boxes with
            // CreateBox(false).
            var boxGeneral = grid.CreateBox(UIResources.lblGeneral);
            // General details go in the first box and dealer contact fields in the second, shown
            // in that order.
            var boxFFL = grid.CreateBox(UIResources.gbFFL);

            var cellManufacturer = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellManufacturer.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmManufacturerName", options);
            // Every field's editable state follows isEditable, so a read-only entry shows all
            // values but blocks changes.
            cellManufacturer.NativeTextField.Bind("editable", this, "self.isEditable",  null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblManufacturer, LABEL_WIDTH, true),
                    cellManufacturer);

            var cellDescription= new UITextFieldCell(TEXTFIELD_WIDTH);
            cellDescription.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmDescription", options);
            cellDescription.NativeTextField.Bind("editable", this, "self.isEditable",  null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblDescription, LABEL_WIDTH, true),
                    cellDescription);

            var cellFinish = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellFinish.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmFinish", options);
            cellFinish.NativeTextField.Bind("editable", this, "self.isEditable",  null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblFinish, LABEL_WIDTH, true),
                    cellFinish);

            var cellPurchaseDate = new UIDatePickerCell(TEXTFIELD_WIDTH, NSDatePickerElementFlags.YearMonthDay);
            // This key path spells firearm with a lowercase a, unlike the fireArm paths around it.
            // Key-value coding matches keys case-sensitively, so it must match the model's
            // exported name exactly.
            cellPurchaseDate.NativePicker.Bind("value", this, "self.connectionModel.dataEntry.firearmPurchaseDate", options);
            // The date picker has no editable binding, so enabled is bound instead to follow
            // isEditable.
            cellPurchaseDate.NativePicker.Bind("enabled", this, "self.isEditable", null);
             boxGeneral.CreateStandardRow(
                new UILabelCell(UIResources.lblPurchaseDate, LABEL_WIDTH, true),
                cellPurchaseDate);

            var cellModelNumber = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellModelNumber.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmModelNumber", options);
            cellModelNumber.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblModelNumber, LABEL_WIDTH, true),
                    cellModelNumber);

            var cellSerialNumber = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellSerialNumber.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmSerialNumber", options);
            cellSerialNumber.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblSerialNumber, LABEL_WIDTH, true),
                    cellSerialNumber);

            var cellCost = new UITextFieldCell(TEXTFIELD_WIDTH);
            // The cost field, like magazine capacity, is a plain text field with no formatter
            // attached.
            cellCost.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmCost", options);
            cellCost.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblCost, LABEL_WIDTH, true),
                    cellCost);

            var cellCaliber = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellCaliber.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmCaliber", options);
            cellCaliber.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblCaliber, LABEL_WIDTH, true),
                    cellCaliber);

            var cellMagazineCapacity = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellMagazineCapacity.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmMagazineCapacity", options);
            cellMagazineCapacity.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblMagazineCapacity, LABEL_WIDTH, true),
                    cellMagazineCapacity);

            var cellHomeDefense = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellHomeDefense.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmAmmoHomeDefense", options);
            cellHomeDefense.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblAmmoHomeDefense, LABEL_WIDTH, true),
                    cellHomeDefense);

            var cellAmmoRange = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellAmmoRange.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmAmmoRange", options);
            cellAmmoRange.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblAmmoRange, LABEL_WIDTH, true),
                    cellAmmoRange);

            // The phone, email and website labels are used again in the FFL box, where they are
            // bound to the FFL-prefixed key paths.
            var cellPhone = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellPhone.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmPhoneNumber", options);
            cellPhone.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblPhone, LABEL_WIDTH, true),
                    cellPhone);

            var cellEmail = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellEmail.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmEmail", options);
            cellEmail.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblEmail, LABEL_WIDTH, true),
                    cellEmail);

            
            var cellWebsite = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellWebsite.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmWebsite", options);
            cellWebsite.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxGeneral.CreateStandardRow(
                    new UILabelCell(UIResources.lblWebsite, LABEL_WIDTH, true),
                    cellWebsite);

            // FFL

            var cellDealer = new UITextFieldCell(TEXTFIELD_WIDTH);
            // From here on, rows go into the FFL box. They use the same widths and the same
            // isEditable binding as the general box.
            cellDealer.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmFFLDealer", options);
            cellDealer.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxFFL.CreateStandardRow(
                    new UILabelCell(UIResources.lblDealer, LABEL_WIDTH, true),
                    cellDealer);

            var cellFFLPhone = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellFFLPhone.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmFFLPhoneNumber", options);
            cellFFLPhone.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxFFL.CreateStandardRow(
                    new UILabelCell(UIResources.lblPhone, LABEL_WIDTH, true),
                    cellFFLPhone);

            var cellFFLEmail = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellFFLEmail.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmFFLEmail", options);
            cellFFLEmail.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxFFL.CreateStandardRow(
                    new UILabelCell(UIResources.lblEmail, LABEL_WIDTH, true),
                    cellFFLEmail);

            
            var cellFFLWebsite = new UITextFieldCell(TEXTFIELD_WIDTH);
            cellFFLWebsite.NativeTextField.Bind("value", this, "self.connectionModel.dataEntry.fireArmFFLWebsite", options);
            cellFFLWebsite.NativeTextField.Bind("editable", this, "self.isEditable", null);

            boxFFL.CreateStandardRow(
                    new UILabelCell(UIResources.lblWebsite, LABEL_WIDTH, true),
                    cellFFLWebsite);

            // Same fixed 700 by 600 size as the secret-code form, set just before the grid is
            // embedded under View.
            View.PreferredSize = new CoreGraphics.CGSize(700, 600);
            grid.EmbedUnder(View);
        }
    }
}
