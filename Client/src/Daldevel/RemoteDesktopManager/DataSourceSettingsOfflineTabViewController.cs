/*
 * Builds the offline tab of the data source settings as a grid whose controls are tied to
 * DataSourceSettingsModel through Cocoa bindings, so edits reach the model without any handler
 * code here. Three read-only properties, exported to Objective-C, pass capability flags from
 * DataSourceManager.DataSource.Security. The prompt checkboxes bind their enabled state to these
 * properties on this controller. LoadView reads OfflineTableView once, then pins the result to
 * every edge of a new BaseView. The mode popup is disabled while the model's ReadOnly is true.
 */
using System;

using AppKit;
using Foundation;
using Client;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using System.ComponentModel;
using System.Linq;
using System.IO;
using Daldevel.RemoteDesktopManager.Managers;
using Versioning;
using Daldevel.Utils;
using RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager
{
	public class DataSourceSettingsOfflineTabViewController : BgalvoTecSourceSettingsViewController
	{
        
        #region Constructors

        // Called when created from unmanaged code
        public DataSourceSettingsOfflineTabViewController(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public DataSourceSettingsOfflineTabViewController(NSCoder coder) : base(coder)
		{
		}

		public DataSourceSettingsOfflineTabViewController() : base("DataSourceSettingsOfflineTabViewController", NSBundle.MainBundle)
		{
			
		}
        #endregion



        #region Properties

        /// <summary>
        /// The binding key is the exported name, not the C# name, so the enabled binding in
        /// OfflineTableView reaches this property through key-value coding by that key.
        /// </summary>
        [Export("showPromptForCredentials")]
        bool showPromptForCredentials
        {
            get
            {
                // The checkbox's "enabled" is bound to this value directly, so it is enabled
                // when validation is supported.
                return DataSourceManager.DataSource.Security.IsOfflinePasswordValidationSupported;
            }
        }

        /// <summary>
        /// The exported key showRefreshAllVaultPrompt differs from the C# property name. Bindings
        /// must use the exported key, as the refresh-all-vaults checkbox does.
        /// </summary>
        [Export("showRefreshAllVaultPrompt")]
        bool showPromptRefreshAllVaultsOnStartup
        {
            get
            {
                return DataSourceManager.DataSource.Security.IsPromptRefreshAllVaultsOnStartupSupported;
            }
        }

        /// <summary>
        /// Feeds the enabled binding of the two-factor checkbox and passes
        /// IsOfflineTwoFactorSupported through unchanged.
        /// </summary>
        [Export("showTwoFactorPrompt")]
        bool showTwoFactorPrompt
        {
            get
            {
                return DataSourceManager.DataSource.Security.IsOfflineTwoFactorSupported;
            }
        }
        #endregion


public override void LoadView()
		{
            // The getter builds a new grid and new controls on every read, so it is read once here
            // and that same view is both added and constrained.
            var nativeTable = OfflineTableView;
			this.View = new BaseView();

            // The constraints refer to nativeTable, so it is added as a subview before they are
            // added. Reordering these lines also changes when the constraints take effect.
            this.View.AddSubview(nativeTable);
			// Multiplier 1 and constant 0 on each edge make the grid exactly fill the root view.
			this.View.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(nativeTable, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(nativeTable, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(nativeTable, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Leading, 1, 0),
				NSLayoutConstraint.Create(nativeTable, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this.View, NSLayoutAttribute.Trailing, 1, 0),
			});
		}

        private NSView OfflineTableView
        {
            get
            {
                // Inverts a bound flag; the three prompt checkboxes bind "enabled" directly,
                // without it.
                NSObjectExtensions.BindingOptions inverseTransformationOption = new NSObjectExtensions.BindingOptions
                {
                    ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
                };

                UIGrid.UIGrid grid = new UIGrid.UIGrid("DataSourceSettingsOfflineTabViewController.cs");

                var box = grid.CreateBox();

                // Only the first row gets an explicit height of 32. The other three come from
                // CreateCheckboxRow, and each receives one prompt checkbox below, whatever its
                // variable name.
                var topRow = box.CreateRow(32);
                var adminRow = box.CreateCheckboxRow();
                var syncRow = box.CreateCheckboxRow();
                var pathRow = box.CreateCheckboxRow();

                var lblOfflineParameter = new UILabelCell(UIResources.lblOfflineMode, 150f);
                topRow.AddCell(lblOfflineParameter);

                var offlineParameter = new UIPopUpButtonCell(100f);
                // The popup's items come from OfflineParameters, and the item whose tag equals
                // OfflineMode is selected. Choosing another item writes that item's tag back to
                // OfflineMode.
                offlineParameter.NativeButton.Bind("content", DataSourceSettingsModel, "OfflineParameters", null);
                offlineParameter.NativeButton.Bind("selectedTag", DataSourceSettingsModel, "OfflineMode", null);
                // Enabled follows the negation of ReadOnly, through the negate transformer.
                offlineParameter.NativeButton.Bind("enabled", DataSourceSettingsModel, "ReadOnly", inverseTransformationOption);
                topRow.AddCell(offlineParameter);


                var lblExpirationDate = new UILabelCell(UIResources.lblExpiration, 200f);
                topRow.AddCell(lblExpirationDate);
                
                // The field and the stepper both bind OfflineDaysBeforeWarningExpire and use the
                // same bounds of 0 and 30. The field writes on every keystroke and passes values
                // through NullToZeroTransformer, while the stepper binds without options.
                var expirationDate = new UINumFieldCell(75f, 0, 30) { RightPadding = 1 };
                expirationDate.NativeTextField.Bind("value", DataSourceSettingsModel, "OfflineDaysBeforeWarningExpire", new NSObjectExtensions.BindingOptions() { ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer() });
                var expirationDateStepper = new UIStepperCell(0, 30);
                expirationDateStepper.NativeStepper.Bind("value", DataSourceSettingsModel, "OfflineDaysBeforeWarningExpire", null);
                topRow.AddCell(expirationDate);
                topRow.AddCell(expirationDateStepper);

                var lblDays = new UILabelCell(UIResources.lblDays, 50, false);
                // Left alignment places the unit text at the start of its 50-point cell.
                lblDays.NativeLabel.Alignment = NSTextAlignment.Left;
                topRow.AddCell(lblDays);
                

                // Each prompt checkbox binds value to a model flag and binds enabled to one of the
                // exported properties above, using that property's exported key.
                var promptRefreshAllVaultsOnStartup = new UICheckBoxCell(UIResources.lblPromptRefreshAllVaultsOnStartup, 400f);
                promptRefreshAllVaultsOnStartup.NativeButton.Bind("value", DataSourceSettingsModel, "IsPromptRefreshAllVaultsOnStartup", null);
                promptRefreshAllVaultsOnStartup.NativeButton.Bind("enabled", this, "showRefreshAllVaultPrompt", null);
                adminRow.AddCell(promptRefreshAllVaultsOnStartup);

                var promptForCredentialsBeforeGoingOffline = new UICheckBoxCell(UIResources.lblPromptForCredentialsBeforeGoingOffline, 400f);
                promptForCredentialsBeforeGoingOffline.NativeButton.Bind("value", DataSourceSettingsModel, "OfflinePasswordEnable", null);
                promptForCredentialsBeforeGoingOffline.NativeButton.Bind("enabled", this, "showPromptForCredentials", null);
                syncRow.AddCell(promptForCredentialsBeforeGoingOffline);

                // Built without a width argument, unlike the two 400-point checkboxes above, so it
                // takes whatever width the constructor applies by default.
                var twoFactorCredentialsBeforeGoingOffline = new UICheckBoxCell(UIResources.lblPromptForTwoFactorBeforeGoingOffline);
                twoFactorCredentialsBeforeGoingOffline.NativeButton.Bind("value", DataSourceSettingsModel, "OfflineTwoFactorEnable", null);
                twoFactorCredentialsBeforeGoingOffline.NativeButton.Bind("enabled", this, "showTwoFactorPrompt", null);
                pathRow.AddCell(twoFactorCredentialsBeforeGoingOffline);


                return grid.GetView();
            }
        }
    }
}
