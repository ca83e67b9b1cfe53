/*
 * Builds the password-policy page in code rather than from a nib. LoadView puts a UIGrid inside a
 * plain BaseView and stretches it to fill. CreateUIGrid fills a General box with a
 * password-history count and a strength-calculator choice, and an Advanced box with checkboxes.
 * Every control is bound to a key on the settings model read during LoadView, so the model has to
 * be assigned before the view is first requested.
 */
using System;
using AppKit;
using Client;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSourceSettingsPasswordPolicyTabViewController : BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        public DataSourceSettingsPasswordPolicyTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DataSourceSettingsPasswordPolicyTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The nib name goes to the base constructor, but the LoadView override below never calls
        /// base, so the view is built in code and that nib is not loaded.
        /// </summary>
        public DataSourceSettingsPasswordPolicyTabViewController() : base("DataSourceSettingsPasswordPolicyTabView", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Methods
        /// <summary>
        /// AppKit calls this when View is first read and no view exists yet, and it must leave View
        /// assigned.
        /// </summary>
        public override void LoadView()
        {
            var view = CreateUIGrid();
            View = new BaseView();
            View.AddSubview(view);
            // These are added after AddSubview because a constraint between views with no common
            // ancestor is rejected. Multiplier 1 and constant 0 on all four edges make the grid
            // fill the container exactly.
            View.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        private NSView CreateUIGrid()
        {
            var uiGrid = new UIGrid.UIGrid("PasswordPolicyView");

            var boxGeneral = uiGrid.CreateBox(Daldevel.RemoteDesktopManager.Properties.UIResources.lblGeneral);
            var boxAdvanced = uiGrid.CreateBox(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAdvanced);
            
            // Rows are made in advance and filled below: rows 1 and 2 belong to the General box,
            // and rows 3 to 14 to the Advanced box.
            var row1 = boxGeneral.CreateRow();
            var row2 = boxGeneral.CreateRow();
            
            var row3 = boxAdvanced.CreateCheckboxRow();
            var row4 = boxAdvanced.CreateCheckboxRow();
            var row5 = boxAdvanced.CreateCheckboxRow();
            var row6 = boxAdvanced.CreateCheckboxRow();
            var row7 = boxAdvanced.CreateCheckboxRow();
            var row8 = boxAdvanced.CreateCheckboxRow();
            var row9 = boxAdvanced.CreateCheckboxRow();
            var row10 = boxAdvanced.CreateCheckboxRow();
            var row11 = boxAdvanced.CreateCheckboxRow();
            var row12 = boxAdvanced.CreateCheckboxRow();
            var row13 = boxAdvanced.CreateCheckboxRow();
            var row14 = boxAdvanced.CreateCheckboxRow();
            
            var lblPasswordHistory = new UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblPasswordHistory, 250, true);
            row1.AddCell(lblPasswordHistory);

            // The field and the stepper use the same range, 0 to 30, and bind intValue to the same
            // passwordHistory key. A change made through either one reaches the model, and the
            // other one follows by observing it.
            var numFieldPasswordHistory = new UINumFieldCell(150, 0, 30) { RightPadding = 1 };
            // ContinuouslyUpdatesValue sends each edit to the model without waiting for editing to
            // end. The value transformer applies only to this field's binding, not to the
            // stepper's.
            numFieldPasswordHistory.NativeTextField.Bind("intValue",  DataSourceSettingsModel, "passwordHistory", new NSObjectExtensions.BindingOptions { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });

            
            var stepperPasswordHistory = new UIStepperCell(0, 30);
            // Bound without options, so each click writes the new value to the model at once.
            stepperPasswordHistory.NativeStepper.Bind("intValue", DataSourceSettingsModel, "passwordHistory");
            
            row1.AddCell(numFieldPasswordHistory);
            row1.AddCell(stepperPasswordHistory);
            
            var ItemHistory = new UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblItems, 50, false);
            row1.AddCell(ItemHistory);
            
            
            var labelPwdStrengthCalculator = new UILabelCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblPasswordStrengthCalculator, 250, true);
            row2.AddCell(labelPwdStrengthCalculator);

            var popUpButtonCellStrengthCalculator = new UIPopUpButtonCell(200);
            // The selection and the choices are bound to the model, which decides what the list
            // offers; the enabled state follows the page's.
            popUpButtonCellStrengthCalculator.NativeButton.Bind("selectedValue", DataSourceSettingsModel, "selectedPasswordStrengthMethod");
            popUpButtonCellStrengthCalculator.NativeButton.Bind("contentValues", DataSourceSettingsModel, "availablePasswordStrengthMethods");
            popUpButtonCellStrengthCalculator.NativeButton.Bind("enabled", this, "enabled");
            row2.AddCell(popUpButtonCellStrengthCalculator);
            
            
            // Each checkbox binds intValue, so its off and on states reach the model key as 0 and
            // 1. All checkbox cells in this box share the width 600.
            var checkBoxDisableSharedPassword = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDisableSharedPassword, 600);
            checkBoxDisableSharedPassword.NativeButton.Bind("intValue", DataSourceSettingsModel, "disableSharedPassword");
            row3.AddCell(checkBoxDisableSharedPassword);
            
            
            var checkBoxDisableToolPassword = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDisableToolPassword, 600);
            checkBoxDisableToolPassword.NativeButton.Bind("intValue", DataSourceSettingsModel, "disableToolPassword");
            row4.AddCell(checkBoxDisableToolPassword);
            
            
            var checkBoxUserSpecificSettings = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDisableUserSpecificSettingsPassword, 600);
            checkBoxUserSpecificSettings.NativeButton.Bind("intValue", DataSourceSettingsModel, "disableUserSpecificSettingsPassword");
            row5.AddCell(checkBoxUserSpecificSettings);
            
            
            var checkBoxDisablePasswordVariableInCommandLine = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblDisablePasswordVariableInCommandLine, 600);
            checkBoxDisablePasswordVariableInCommandLine.NativeButton.Bind("intValue", DataSourceSettingsModel, "disablePasswordVariable");
            row6.AddCell(checkBoxDisablePasswordVariableInCommandLine);
            
            // Row 7 holds only a 10-wide spacer that separates the "disable" options from the
            // "allow" options.
            row7.AddCell(new UISpaceCell(10));

            
            var checkBoxAllowRevealPasswordForAdmin = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAllowRevealPasswordForAdminAndAuthorizedUsers, 600);
            checkBoxAllowRevealPasswordForAdmin.NativeButton.Bind("intValue", DataSourceSettingsModel, "allowRevealPassword");
            row8.AddCell(checkBoxAllowRevealPasswordForAdmin);
            
            
            var checkBoxAllowClipboardPassword = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAllowClipboardPassword, 600);
            checkBoxAllowClipboardPassword.NativeButton.Bind("intValue", DataSourceSettingsModel, "allowClipboardPassword");
            row9.AddCell(checkBoxAllowClipboardPassword);
            
            
            var checkBoxAllowSendKeyPassword = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAllowSendKeyPassword, 600);
            checkBoxAllowSendKeyPassword.NativeButton.Bind("intValue", DataSourceSettingsModel, "allowSendKeyPassword");
            row10.AddCell(checkBoxAllowSendKeyPassword);

            // The same spacer separates the reveal, clipboard and send-key options from the
            // data-source variable options.
            row11.AddCell(new UISpaceCell(10));
            
            
            var checkBoxAllowDSUsernameVariable = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAllowDatasourceUsernameVariable, 600);
            checkBoxAllowDSUsernameVariable.NativeButton.Bind("intValue", DataSourceSettingsModel, "allowDatasourceUsernameVariable");
            row12.AddCell(checkBoxAllowDSUsernameVariable);
            
            
            var checkBoxAllowDSDomainVariable = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAllowDatasourceDomainVariable, 600);
            checkBoxAllowDSDomainVariable.NativeButton.Bind("intValue", DataSourceSettingsModel, "allowDatasourceDomainVariable");
            row13.AddCell(checkBoxAllowDSDomainVariable);
            
            
            var checkBoxAllowDSPasswordVariable = new UICheckBoxCell(Daldevel.RemoteDesktopManager.Properties.UIResources.lblAllowDatasourcePasswordVariable, 600);
            checkBoxAllowDSPasswordVariable.NativeButton.Bind("intValue", DataSourceSettingsModel, "allowDatasourcePasswordVariable");
            row14.AddCell(checkBoxAllowDSPasswordVariable);

            // Only the grid's root view is returned, and LoadView places it in the container.
            return uiGrid.GetView();
        }
        #endregion
    }
}
