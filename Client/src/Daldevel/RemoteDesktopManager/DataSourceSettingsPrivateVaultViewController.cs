/*
 * Builds the private vault page of the data source settings as one untitled box of four checkbox
 * rows inside a grid view, then pins that view to every edge of a new BaseView. LoadView calls
 * CreateScrollView, which creates the four empty rows first and then gives each a checkbox. Each
 * checkbox's value is bound by key to DataSourceSettingsModel through Cocoa bindings, so the boxes
 * both show and change the model without event handlers.
 */
using System;
using AppKit;
using Client;
using Daldevel.UIGrid;
using Foundation;
using PassMan.Business;

namespace Daldevel.RemoteDesktopManager
{
	public class DataSourceSettingsPrivateVaultViewController : BgalvoTecSourceSettingsViewController
	{
		/// <summary>
		/// Native-handle constructor that only forwards to the base class.
		/// </summary>
		public DataSourceSettingsPrivateVaultViewController(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public DataSourceSettingsPrivateVaultViewController(NSCoder coder) : base(coder) { }
        /// <summary>
        /// Names a nib in the main bundle, but LoadView below builds View entirely in code.
        /// </summary>
        public DataSourceSettingsPrivateVaultViewController() : base("DataSourceSettingsPrivateVaultViewController", NSBundle.MainBundle) { }
        
        public override void LoadView()
        {
	        var scrollView = CreateScrollView();

	        View = new BaseView();
	        // Each of the four edge constraints has multiplier 1 and constant 0, so the scroll
	        // view fills View exactly on all sides.
	        View.AddConstraints(new[]
	        {
		        NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
		        NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
		        NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
		        NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
	        });

	        View.AddSubview(scrollView);
        }

        private NSView CreateScrollView()
        {
            // nameof gives the literal class name string, which becomes the grid's name.
            var uigrid = new UIGrid.UIGrid(nameof(DataSourceSettingsPrivateVaultViewController));

            var box = uigrid.CreateBox();

            // The rows are created empty up front, and each gets its checkbox further down.
            var allowPrivateVaultdRow = box.CreateCheckboxRow();
            var allowCredentialRepostoryInPrivateVaultRow = box.CreateCheckboxRow();
            var includePrivateVaultLogs = box.CreateCheckboxRow();
            var allowMacroScriptAccessInPrivateVault = box.CreateCheckboxRow();

            var allowPrivateVault = new UICheckBoxCell(Properties.UIResources.lblAllowPrivateVault);
            // The negate transformer inverts the value in both directions, so the box appears
            // checked when the bound value is false, and checking it stores false.
            allowPrivateVault.NativeButton.Bind(AppkitConstants.NSValue, DataSourceSettingsModel, nameof(DataSourceSettingsModel.DataSourceSettings), new NSObjectExtensions.BindingOptions{ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName});
            allowPrivateVaultdRow.AddCell(allowPrivateVault);

            var allowCredentialRepositoryInPrivateVault = new UICheckBoxCell(Properties.UIResources.lblAllowCredentialRepositoryInPrivateVault);
            // nameof yields only the final identifier, so the key bound on DataSourceSettingsModel
            // is just UserVaultCredentialRepositories; the two checkboxes below follow the same
            // rule.
            allowCredentialRepositoryInPrivateVault.NativeButton.Bind(AppkitConstants.NSValue, DataSourceSettingsModel, nameof(DataSourceSettingsModel.DataSourceSettingsPrivateVault.UserVaultCredentialRepositories));
            allowCredentialRepostoryInPrivateVaultRow.AddCell(allowCredentialRepositoryInPrivateVault);

            var includePrivateVaultLogsCheckbox = new UICheckBoxCell(Properties.UIResources.lblIncludePrivateVaultLogs);
            includePrivateVaultLogsCheckbox.NativeButton.Bind(AppkitConstants.NSValue, DataSourceSettingsModel, nameof(DataSourceSettingsModel.DataSourceSettingsPrivateVault.UserVaultIncludeLogs));
            includePrivateVaultLogs.AddCell(includePrivateVaultLogsCheckbox);
            
            var allowMacroScriptAccessInPrivateVaultCheckbox = new UICheckBoxCell(Properties.UIResources.lblAllowMacroScriptToolUsageFromPrivateVault);
            allowMacroScriptAccessInPrivateVaultCheckbox.NativeButton.Bind(AppkitConstants.NSValue, DataSourceSettingsModel, nameof(DataSourceSettingsModel.DataSourceSettingsPrivateVault.UserVaultScript));
            allowMacroScriptAccessInPrivateVault.AddCell(allowMacroScriptAccessInPrivateVaultCheckbox);
            
            // GetView returns the grid's root view, which LoadView then pins inside its BaseView.
            return uigrid.GetView();
		}
	}
}
