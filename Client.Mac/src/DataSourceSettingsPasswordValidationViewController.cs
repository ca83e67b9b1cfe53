/*
 * Builds a macOS settings page with three password-check options, each shown as a label beside a
 * pop-up button, in code rather than from a nib. LoadView calls BuildMainView to lay out the rows
 * with the UIGrid helper, then wraps the result in a BaseView whose edges it matches exactly.
 * Every pop-up reads and writes DataSourceSettingsModel through Cocoa bindings, so this controller
 * holds no setting values of its own.
 */
using System;

using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.UIGrid;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Business.ApiService;
using Daldevel.RemoteDesktopManager.Business.Settings.Enums;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Uses DataSourceSettingsModel without declaring it, so that member must come from
    /// BgalvoTecSourceSettingsViewController or above.
    /// </summary>
    public class DataSourceSettingsPasswordValidationViewController : BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        /// <summary>
        /// Wraps an existing native object from its handle and adds nothing to the base
        /// constructor.
        /// </summary>
        public DataSourceSettingsPasswordValidationViewController (nint handle) : base (handle)
        {
        }

        /// <summary>
        /// Called when the controller is unarchived from a nib or storyboard.
        /// </summary>
        [Export ("initWithCoder:")]
        public DataSourceSettingsPasswordValidationViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Names the nib and the main bundle, but the LoadView override below builds the view in
        /// code, so no view comes from that nib.
        /// </summary>
        public DataSourceSettingsPasswordValidationViewController () : base ("DataSourceSettingsPasswordValidationViewController", NSBundle.MainBundle)
        {
        }
        #endregion

        #region Custom Actions
        /// <summary>
        /// Overrides the default nib loading and does not call base, so View holds only the view
        /// built here.
        /// </summary>
        public override void LoadView ()
        {
            NSView contentView = BuildMainView();
            View = new BaseView();

            // Each constraint has multiplier 1 and constant 0, so each content edge equals the
            // same edge of the root view and the content resizes with it.
            View.AddConstraints(new[]
            {
                                    NSLayoutConstraint.Create(
                        contentView,
                        NSLayoutAttribute.Left,
                        NSLayoutRelation.Equal,
                        View,
                        NSLayoutAttribute.Left,
                        1,
                        0),
                    NSLayoutConstraint.Create(
                        contentView,
                        NSLayoutAttribute.Top,
                        NSLayoutRelation.Equal,
                        View,
                        NSLayoutAttribute.Top,
                        1,
                        0),
                    NSLayoutConstraint.Create(
                        contentView,
                        NSLayoutAttribute.Right,
                        NSLayoutRelation.Equal,
                        View,
                        NSLayoutAttribute.Right,
                        1,
                        0),
                    NSLayoutConstraint.Create(
                        contentView,
                        NSLayoutAttribute.Bottom,
                        NSLayoutRelation.Equal,
                        View,
                        NSLayoutAttribute.Bottom,
                        1,
                        0),
            });

            View.AddSubview(contentView);
        }



        /// <summary>
        /// Makes one box with three rows, each 32 points high, holding a 200-point label cell and a
        /// 200-point pop-up cell. The rows appear in the order they are created.
        /// </summary>
        private NSView BuildMainView()
        {
            var grid = new UIGrid.UIGrid("general");
            var box = grid.CreateBox(null);

            var row1 = box.CreateRow(32, null);
            var row2 = box.CreateRow(32, null);
            var row3 = box.CreateRow(32, null);

            var col1 = new UILabelCell(UIResources.lblForbiddenPasswordCheck, 200, true);
            row1.AddCell(col1);
            var col2 = new UIPopUpButtonCell(200);
            // The key names are strings resolved by key-value coding at run time, so renaming a
            // model property breaks the binding without a compile error. Title shows the current
            // value, Enabled follows the page's enabled state, and SelectedTag keeps the choice in
            // step with the model index.
            col2.NativeButton.Bind(AppKit.NSObjectExtensions.BindingNames.Title, DataSourceSettingsModel, "PasswordValidationType", null);
            // Binds Enabled to this controller's own "enabled" key, so turning the page off
            // disables every pop-up, including the ones in the next two rows.
            col2.NativeButton.Bind(AppKit.NSObjectExtensions.BindingNames.Enabled, this, "enabled", null);
            col2.NativeButton.Bind(AppKit.NSObjectExtensions.BindingNames.SelectedTag, DataSourceSettingsModel, "PasswordValidationTypeIndex", null);
            row1.AddCell(col2);

            var col3 = new UILabelCell(UIResources.lblPasswordTemplateCheck, 200, true);
            row2.AddCell(col3);
            var col4 = new UIPopUpButtonCell(200);
            // Same three bindings as the first row, pointed at the template-check properties; the
            // model must expose the title and index keys.
            col4.NativeButton.Bind(AppKit.NSObjectExtensions.BindingNames.Title, DataSourceSettingsModel, "PasswordValidationTemplateEntryType", null);
            col4.NativeButton.Bind(AppKit.NSObjectExtensions.BindingNames.Enabled, this, "enabled", null);
            col4.NativeButton.Bind(AppKit.NSObjectExtensions.BindingNames.SelectedTag, DataSourceSettingsModel, "PasswordValidationTemplateEntryTypeIndex", null);
            row2.AddCell(col4);

            var col5 = new UILabelCell(UIResources.lblPwnedCheck, 200, true);
            row3.AddCell(col5);
            var col6 = new UIPopUpButtonCell(200);
            // The third row uses the same title, enabled and tag pattern, with IgnorePwned and
            // IgnorePwnedIndex as the model keys.
            col6.NativeButton.Bind(AppKit.NSObjectExtensions.BindingNames.Title, DataSourceSettingsModel, "IgnorePwned", null);
            col6.NativeButton.Bind(AppKit.NSObjectExtensions.BindingNames.Enabled, this, "enabled", null);
            col6.NativeButton.Bind(AppKit.NSObjectExtensions.BindingNames.SelectedTag, DataSourceSettingsModel, "IgnorePwnedIndex", null);
            row3.AddCell(col6);

            // Returns the grid's view. LoadView places it inside the root view and pins it to the
            // root view's edges.
            return grid.GetView();
        }
        #endregion
    }
}
