/*
 * Builds the private-vault settings page in code, not from a nib. LoadView asks CreateUIGrid for a
 * grid of four checkbox rows and pins it to a new BaseView. Each checkbox is tied to a key of
 * DataSourceSettingsModel through a Cocoa binding, so toggling a box writes straight into the
 * model and no action handler is needed. Three of the bindings are direct, and the private-vault
 * one is negated.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class DataSourceSettingsPrivateVaultViewController : BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        /// <summary>
        /// Used by the Xamarin runtime when it wraps an existing native controller in a managed
        /// object.
        /// </summary>
        public DataSourceSettingsPrivateVaultViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is unarchived from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public DataSourceSettingsPrivateVaultViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// The nib name is passed on, but LoadView below is overridden, so the view comes from code
        /// rather than from that nib.
        /// </summary>
        public DataSourceSettingsPrivateVaultViewController() : base("DataSourceSettingsPrivateVaultViewController", NSBundle.MainBundle)
        {
        }
        #endregion

        public override void LoadView()
        {
            // The grid's view exists before the root view does; the constraints below refer to
            // both.
            var grid = CreateUIGrid();

            View = new BaseView();

            // Each edge of the grid equals the same edge of the root view, with multiplier 1 and
            // offset 0, so the grid fills the page at any size.
            View.AddConstraints(new[]{
                NSLayoutConstraint.Create (grid, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create (grid, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create (grid, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create (grid, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
            });

            View.AddSubview(grid);
        }

        private NSView CreateUIGrid()
        {
            var uiGridView = new UIGrid.UIGrid("uiGridView");

            // All four rows are created before any cell, and each cell below goes into its own
            // row, one checkbox per row.
            var box1 = uiGridView.CreateBox();
            var box1Section1 = box1.CreateCheckboxRow();
            var box1Section2 = box1.CreateCheckboxRow();
            var box1Section3 = box1.CreateCheckboxRow();
            var box1Section4 = box1.CreateCheckboxRow();

            var privateVaultCell = new UICheckBoxCell(UIResources.lblAllowPrivateVault);
            // Negated binding: "allow private vault" is checked when the private vault is not
            // disabled, so checking the box stores false.
            privateVaultCell.NativeButton.Bind(AppkitConstants.NSValue, DataSourceSettingsModel, "disablePrivateVault", new NSObjectExtensions.BindingOptions
            {
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName                
            });
            box1Section1.AddCell(privateVaultCell);

            var usePrivateRepositoryCell = new UICheckBoxCell(UIResources.lblAllowCredentialRepositoryInPrivateVault);
            // Direct binding: checked stores true under allowCredentialRepositoryInPrivateVault,
            // unlike the negated private-vault box above.
            usePrivateRepositoryCell.NativeButton.Bind(AppkitConstants.NSValue, DataSourceSettingsModel, "allowCredentialRepositoryInPrivateVault", null);
            box1Section2.AddCell(usePrivateRepositoryCell);

            var includeprivateVaultLogsCell = new UICheckBoxCell(UIResources.lblIncludePrivateVaultLogs);
            includeprivateVaultLogsCell.NativeButton.Bind(AppkitConstants.NSValue, DataSourceSettingsModel, "includePrivateVaultLogs", null);
            box1Section3.AddCell(includeprivateVaultLogsCell);

            var allowMacroScriptExecutionFromPrivateVaultCell = new UICheckBoxCell(UIResources.lblAllowMacroScriptToolUsageFromPrivateVault);
            allowMacroScriptExecutionFromPrivateVaultCell.NativeButton.Bind(AppkitConstants.NSValue, DataSourceSettingsModel, "allowMacroScriptToolUsageFromPrivateVault", null);
            box1Section4.AddCell(allowMacroScriptExecutionFromPrivateVaultCell);

            // Only the native view leaves this method; the grid object itself is not kept.
            return uiGridView.GetView();
        }
    }
}
