/*
 * Builds the password-policy tab of the data source settings as a UIGrid. Every control is bound
 * directly to the inherited DataSourceSettingsModel, so edits reach the model through Cocoa
 * bindings and no save step runs here. The one exception is the "allow password variable"
 * checkbox, which binds to an exported property on this controller. That property inverts the
 * model's DisablePasswordVariable flag and clears AllowSendKeyPassword as a side effect. LoadView
 * is the entry point: it calls CreateGrid and pins the result to all four edges of a new BaseView.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSourceSettingsPasswordPolicyTabViewController : BgalvoTecSourceSettingsViewController
    {

        /// <summary>
        /// Used by the runtime when it wraps an existing native instance.
        /// </summary>
        public DataSourceSettingsPasswordPolicyTabViewController (IntPtr handle) : base (handle)
        {
        }
        /// <summary>
        /// Used when the controller is unarchived from a nib or storyboard; the coder is passed on
        /// to the base class.
        /// </summary>
        [Export("initWithCoder:")]
        public DataSourceSettingsPasswordPolicyTabViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Loads the nib named after the class from the main bundle.
        /// </summary>
        public DataSourceSettingsPasswordPolicyTabViewController () : base (nameof(DataSourceSettingsPasswordPolicyTabViewController), NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Exported so that Cocoa bindings can reach it by key even though it is private in C#.
        /// Binding the checkbox to this property rather than straight to the model makes every
        /// click run the setter's side effect.
        /// </summary>
        [Export("allowPasswordVariableForAllEntries")]
        private Boolean AllowPasswordVariableForAllEntries
        {
            // The model stores the negative flag, so the checkbox shows its inverse:
            // DisablePasswordVariable = true shows as unchecked.
            get { return !DataSourceSettingsModel.DisablePasswordVariable; }
            set
            {
                // The notification key is the exported "allowPasswordVariableForAllEntries";
                // observers of the exported key rely on this matching as written.
                WillChangeValue("allowPasswordVariableForAllEntries");
                // Unchecking stores DisablePasswordVariable = true; checking stores false.
                DataSourceSettingsModel.DisablePasswordVariable = !value;
                // Turning the password variable off also turns send-key password off, so the two
                // settings cannot both be on with the variable disabled. Checking the box again
                // does not restore AllowSendKeyPassword; the user must re-enable it.
                if (DataSourceSettingsModel.DisablePasswordVariable)
                {
                    DataSourceSettingsModel.AllowSendKeyPassword = false;
                }

                // Must follow the model writes so that observers read the final values of both
                // flags.
                DidChangeValue("allowPasswordVariableForAllEntries");
            }
        }

        /// <summary>
        /// Builds the view in code, so no nib view is loaded here.
        /// </summary>
        public override void LoadView()
        {
            // The grid is built before View is assigned, but it only reads the model and does not
            // touch View.
            var grid = CreateGrid();
            View = new BaseView();
            View.AddSubview(grid);
            // Zero constants and a multiplier of 1 make the grid fill the whole root view and
            // resize with it.
            View.AddConstraints(new[] {
                    NSLayoutConstraint.Create(grid, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(grid, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(grid, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1.0f, 0.0f),
                    NSLayoutConstraint.Create(grid, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1.0f, 0.0f)
            });
        }

        private NSView CreateGrid()
        {
            // Two boxes are created in the order they are displayed: General first, then Advanced.
            var grid = new UIGrid.UIGrid("Password policy grid");

            var generalBox = grid.CreateBox(UIResources.lblGeneral);
            var advancedBox = grid.CreateBox(UIResources.lblAdvanced);

            //***** General box

            // Password history row
            var passwordHistoryRow = generalBox.CreateRow(32f);
            var passwordHistoryLabel = new UILabelCell(UIResources.lblPasswordHistory, 250, true);
            passwordHistoryRow.AddCell(passwordHistoryLabel);

            // The field and the stepper below are both bound to PasswordHistoryCount. A change in
            // either one goes through the model and updates the other.
            var numTextField = new UINumFieldCell(150, 0, 30);
            numTextField.RightPadding = 1;
            // ContinuouslyUpdatesValue pushes each keystroke to the model instead of waiting for
            // the end of editing, so the stepper follows the typing. NullToZeroTransformer is
            // applied to the value passing between the field and the model.
            numTextField.NativeTextField.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.PasswordHistoryCount), new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });

            var passwordHistoryStepper = new UIStepperCell(0, 30);
            passwordHistoryStepper.NativeStepper.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.PasswordHistoryCount));
            
            // The order in which cells are added sets their left-to-right order: field, stepper,
            // then the "items" label.
            passwordHistoryRow.AddCell(numTextField);
            passwordHistoryRow.AddCell(passwordHistoryStepper);

            var itemsLabel = new UILabelCell(UIResources.lblItems, 50);
            passwordHistoryRow.AddCell(itemsLabel);

            // Password strength calculator row
            var passwordStrengthRow = generalBox.CreateRow(32f);
            var passwordStrengthLabel = new UILabelCell(UIResources.lblPasswordStrengthCalculator, 250, true);
            passwordStrengthRow.AddCell(passwordStrengthLabel);

            var passwordStrengthPopup = new UIPopUpButtonCell(200);

            // The item list is bound before the selected value, so the selection has items to
            // match against when it is applied.
            passwordStrengthPopup.NativeButton.Bind("content", DataSourceSettingsModel, nameof(DataSourceSettingsModel.PasswordStrengthCalculator), null);
            // The selection is bound by value to the calculator name, not by index, so it follows
            // the model's name even if the list order changes.
            passwordStrengthPopup.NativeButton.Bind("selectedValue", DataSourceSettingsModel, nameof(DataSourceSettingsModel.PasswordStrengthCalculatorName), null);
            // The whole popup is greyed out while IsPasswordStrengthCalculatorEnable is false.
            passwordStrengthPopup.NativeButton.Bind("enabled", DataSourceSettingsModel, nameof(DataSourceSettingsModel.IsPasswordStrengthCalculatorEnable), null);
                
            passwordStrengthRow.AddCell(passwordStrengthPopup);


            //***** Advanced box

            // Disable shared password row
            var disableSharedPasswordRow = advancedBox.CreateCheckboxRow();
            // Each checkbox in the Advanced box is 600 wide so that long labels fit on one line.
            var disableSharedPasswordCheckbox = new UICheckBoxCell(UIResources.lblDisableSharedPassword, 600);
            disableSharedPasswordCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.DisableSharedPassword));
            disableSharedPasswordRow.AddCell(disableSharedPasswordCheckbox);

            // Disable tool passwords row
            var disableToolPasswordRow = advancedBox.CreateCheckboxRow();
            var disableToolPasswordCheckbox = new UICheckBoxCell(UIResources.lblDisableToolPassword, 600);
            disableToolPasswordCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.DisableToolPassword));
            disableToolPasswordRow.AddCell(disableToolPasswordCheckbox);

            // Disable user specific password settings row
            var disableUserSpecificSettingsRow = advancedBox.CreateCheckboxRow();
            var disableUserSpecificSettingsCheckbox = new UICheckBoxCell(UIResources.lblDisableUserSpecificSettingsPassword, 600);
            disableUserSpecificSettingsCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.DisableUserSpecificSettingsPassword));
            disableUserSpecificSettingsRow.AddCell(disableUserSpecificSettingsCheckbox);

            // Space
            var spaceRow = advancedBox.CreateCheckboxRow();
            var spaceCell = new UISpaceCell(10);
            spaceRow.AddCell(spaceCell);

            // Allow password variable for all entries row
            var allowPasswordVariableRow = advancedBox.CreateCheckboxRow();
            var allowPasswordVariableCheckbox = new UICheckBoxCell(UIResources.lblAllowPasswordVariableForAllEntries, 600);
            // Bound to this controller, not the model, so the setter above runs on every toggle.
            allowPasswordVariableCheckbox.NativeButton.Bind("value", this, "allowPasswordVariableForAllEntries");
            allowPasswordVariableRow.AddCell(allowPasswordVariableCheckbox);

            // Allow sendkey password row
            var allowSendKeyPasswordRow = advancedBox.CreateCheckboxRow();
            var allowSendKeyPasswordCheckbox = new UICheckBoxCell(UIResources.lblAllowSendKeyPassword, 600);
            allowSendKeyPasswordCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.AllowSendKeyPassword));
            // NSNegateBoolean inverts DisablePasswordVariable, so this checkbox is enabled only
            // while the password variable is allowed. Together with the setter, disabling the
            // variable both unchecks this box and greys it out.
            allowSendKeyPasswordCheckbox.NativeButton.Bind(new NSString("enabled"), DataSourceSettingsModel, nameof(DataSourceSettingsModel.DisablePasswordVariable), NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            allowSendKeyPasswordRow.AddCell(allowSendKeyPasswordCheckbox);

            // Space
            var spaceRow2 = advancedBox.CreateCheckboxRow();
            var spaceCell2 = new UISpaceCell(10);
            spaceRow2.AddCell(spaceCell2);

            // Allow reveal password row
            var allowRevealPasswordRow = advancedBox.CreateCheckboxRow();
            var allowRevealPasswordCheckbox = new UICheckBoxCell(UIResources.lblAllowRevealPasswordForAdminAndAuthorizedUsers, 600);
            allowRevealPasswordCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.AllowRevealPassword));
            allowRevealPasswordRow.AddCell(allowRevealPasswordCheckbox);

            // Reveal and clipboard permissions share one group with no space between them.
            var allowClipboardPasswordRow = advancedBox.CreateCheckboxRow();
            var allowClipboardPasswordCheckbox = new UICheckBoxCell(UIResources.lblAllowClipboardPassword, 600);
            allowClipboardPasswordCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.AllowClipboardPassword));
            allowClipboardPasswordRow.AddCell(allowClipboardPasswordCheckbox);

            // Space
            var spaceRow3 = advancedBox.CreateCheckboxRow();
            var spaceCell3 = new UISpaceCell(10);
            spaceRow3.AddCell(spaceCell3);

            // Allow Datasource username variable row
            var allowDatasourceUsernameVariableRow = advancedBox.CreateCheckboxRow();
            var allowDatasourceUsernameVariableCheckbox = new UICheckBoxCell(UIResources.lblAllowDatasourceUsernameVariable, 600);
            allowDatasourceUsernameVariableCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.AllowDatasourceUsernameVariable));
            allowDatasourceUsernameVariableRow.AddCell(allowDatasourceUsernameVariableCheckbox);

            // Allow Datasource domain variable row
            var allowDatasourceDomainVariableRow = advancedBox.CreateCheckboxRow();
            var allowDatasourceDomainVariableCheckbox = new UICheckBoxCell(UIResources.lblAllowDatasourceDomainVariable, 600);
            allowDatasourceDomainVariableCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.AllowDatasourceDomainVariable));
            allowDatasourceDomainVariableRow.AddCell(allowDatasourceDomainVariableCheckbox);

            // Allow Datasource password variable row
            var allowDatasourcePasswordVariableRow = advancedBox.CreateCheckboxRow();
            var allowDatasourcePasswordVariableCheckbox = new UICheckBoxCell(UIResources.lblAllowDatasourcePasswordVariable, 600);
            allowDatasourcePasswordVariableCheckbox.NativeButton.Bind("value", DataSourceSettingsModel, nameof(DataSourceSettingsModel.AllowDatasourcePasswordVariable));
            allowDatasourcePasswordVariableRow.AddCell(allowDatasourcePasswordVariableCheckbox);

            // Only the native view of the grid is returned. The UIGrid object itself is not kept
            // by this controller.
            return grid.GetView();
        }
    }
}
