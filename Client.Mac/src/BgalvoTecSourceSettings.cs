/*
 * Builds four tabs of data source settings in code, each a view controller derived from
 * BgalvoTecSourceSettingsViewController that lays out a UIGrid instead of loading controls from a
 * nib. Every LoadView creates a BaseView, asks its own InitUI for a grid view and pins that grid
 * to all four edges of the BaseView. The controls use Cocoa bindings to keys on the inherited
 * DataSourceSettingsModel, so edits go straight into the model and field/stepper pairs stay in
 * step through it. The Advanced tab copies the database ID into a read-only field once. The Path
 * tab keeps its browse button so it can detach the click handler on release.
 */
using System;
using System.IO;
using AppKit;
using Client;
using Daldevel.MMTabBar;
using Daldevel.RemoteDesktopManager.Business.Settings;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Daldevel.Utils;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Advanced tab: one row holding a label and the current data source's database ID, shown
    /// read-only.
    /// </summary>
    public class DataSourceSettingsAdvancedTabViewController: BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public DataSourceSettingsAdvancedTabViewController(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DataSourceSettingsAdvancedTabViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public DataSourceSettingsAdvancedTabViewController() : base("DataSourceSettingsAdvancedTabViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        /// <summary>
        /// InitUI never reads View, so creating BaseView before it, or after it as the Offline tab
        /// does, gives the same layout.
        /// </summary>
        public override void LoadView()
        {
            View = new BaseView();

            var baseView = this.InitUI();
            // The grid view becomes a subview of View before the constraints are added; each one
            // pins one edge of the grid view to the same edge of View with a constant of 0.
            View.AddSubview (baseView);
            View.AddConstraints(new []
            {
                NSLayoutConstraint.Create(baseView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(baseView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(baseView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(baseView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        /// <summary>
        /// One untitled box with a single 32-high row: a 200-wide label followed by a 400-wide text
        /// field.
        /// </summary>
        private NSView InitUI()
        {
            var uiGrid = new Daldevel.UIGrid.UIGrid(string.Empty);
            Daldevel.UIGrid.UIRow row = uiGrid.CreateBox(null).CreateRow(32, null);


            UILabelCell labelCell = new UILabelCell(UIResources.lblDatabaseID, 200, true);
            row.AddCell(labelCell);

            UITextFieldCell textFieldCell = new UITextFieldCell(400);
            // The ID is copied into the field once, not bound. A later change to the model's DBID
            // is not shown until this view is built again.
            textFieldCell.NativeTextField.StringValue = DataSourceSettingsModel.DataSourceSettings.DBID;
            textFieldCell.NativeTextField.Editable = false;
            row.AddCell(textFieldCell);

            return uiGrid.GetView();
        }
    }

    /// <summary>
    /// Offline tab: the offline mode popup with its expiry in days, then three prompt checkboxes.
    /// Each checkbox is enabled only when the data source's security object reports support for
    /// that feature.
    /// </summary>
    public class DataSourceSettingsOfflineTabViewController: BgalvoTecSourceSettingsViewController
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

        // Call to load from the XIB/NIB file
        public DataSourceSettingsOfflineTabViewController() : base("DataSourceSettingsOfflineTabViewController", NSBundle.MainBundle)
        {
        }

        #endregion

		#region Propoerties

        /// <summary>
        /// Export publishes these getters under the given keys so that the checkbox "enabled"
        /// bindings in InitUI can look them up on this controller. Each read asks
        /// DataSourceManager.DataSource.Security for its current answer.
        /// </summary>
        [Export("showPromptForCredentials")]
        private bool ShowPromptForCredential => DataSourceManager.DataSource.Security.IsOfflinePasswordValidationSupported;

        [Export("showRefreshAllVaultPrompt")]
        private bool ShowRefreshAllVaultPrompt => DataSourceManager.DataSource.Security.IsPromptRefreshAllVaultsOnStartupSupported;

        [Export("showTwoFactorPrompt")]
        private bool ShowTwoFactorPrompt => DataSourceManager.DataSource.Security.IsOfflineTwoFactorSupported;

        #endregion
        
        /// <summary>
        /// The grid is built before View is set, then added and pinned edge to edge like the other
        /// tabs.
        /// </summary>
        public override void LoadView()
        {
            var nsView = this.InitUI();
            View = new BaseView();
            View.AddSubview (nsView);
            View.AddConstraints(new []
            {
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        private NSView InitUI()
        {
            // Shared options that pass a bound boolean through the platform's negate transformer;
            // the three prompt checkboxes below bind "enabled" directly, without it.
            NSObjectExtensions.BindingOptions negativeBool = new NSObjectExtensions.BindingOptions { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName };

            Daldevel.UIGrid.UIGrid uiGrid = new Daldevel.UIGrid.UIGrid(string.Empty);
            UIBox uiBox = uiGrid.CreateBox(null);

            // All four rows are created before any cell is added, which fixes their order in the
            // box: the offline-mode row first, then the three checkbox rows in the order filled
            // below.
            var row1 = uiBox.CreateRow(32, null);
            var row2 = uiBox.CreateCheckboxRow();
            var row3 = uiBox.CreateCheckboxRow();
            var row4 = uiBox.CreateCheckboxRow();

            UILabelCell offlineModeCell = new UILabelCell(UIResources.lblOfflineMode, 150, true);
            row1.AddCell(offlineModeCell);

            UIPopUpButtonCell popupButtonCell = new UIPopUpButtonCell(100);
            // The "values" binding comes first so the popup has its items before the selectedValue
            // and selectedIndex bindings try to select one of them. Both selection keys point into
            // the same model, so the chosen mode and its index are kept in that model.
            popupButtonCell.NativeButton.Bind(new NSString("values"), DataSourceSettingsModel, new NSString("availableOfflineModes"), null);
            popupButtonCell.NativeButton.Bind(new NSString("selectedValue"), DataSourceSettingsModel, new NSString("offlineMode"), null);
            popupButtonCell.NativeButton.Bind(new NSString("selectedIndex"), DataSourceSettingsModel, new NSString("offlineModeIndex"), null);
            row1.AddCell(popupButtonCell);

            UILabelCell expirationLabelCell = new UILabelCell(UIResources.lblExpiration, 200, true);
            row1.AddCell(expirationLabelCell);

            // The field is 75 wide and takes the same 0 and 30 bounds as the stepper beside it.
            // RightPadding 1 keeps the stepper close against the field.
            var offlineExpirationCell = new UINumFieldCell(75, 0, 30){RightPadding = 1};
            var offlineExpirationStepper = new UIStepperCell(0, 30);

            // The text field and the stepper below are bound to the same "offlineModeExpiration" key,
            // so editing either one updates the other through the model. The transformer turns an
            // empty field into 0 rather than null, which keeps the stepper from being pushed a
            // null value.
            offlineExpirationCell.NativeTextField.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("offlineModeExpiration"), new NSObjectExtensions.BindingOptions{ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer()});
            offlineExpirationStepper.NativeStepper.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("offlineModeExpiration"), null);
            row1.AddCell(offlineExpirationCell);
            row1.AddCell(offlineExpirationStepper);

            UILabelCell daysLabelCell = new UILabelCell(UIResources.lblDays, 50, false);
            // Left alignment keeps the unit text next to the stepper instead of at the far side of
            // its 50-wide cell.
            daysLabelCell.NativeLabel.Alignment = NSTextAlignment.Left;
            row1.AddCell(daysLabelCell);

            // Each checkbox binds its "value" to a model key, so ticking it writes the boolean
            // into DataSourceSettingsModel with no handler code here.
            UICheckBoxCell promptRefreshAllVaultsCell = new UICheckBoxCell(UIResources.lblPromptRefreshAllVaultsOnStartup, 400);
            promptRefreshAllVaultsCell.NativeButton.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("promptRefreshAllVaultsOnStartup"), null);
            // Binding "enabled" directly to the flag means this box is enabled only when the data
            // source reports the feature as supported; the same pattern applies to the two
            // checkboxes below.
            promptRefreshAllVaultsCell.NativeButton.Bind(new NSString("enabled"), this, new NSString("showRefreshAllVaultPrompt"), null);
            row2.AddCell(promptRefreshAllVaultsCell);

            UICheckBoxCell promptForCredentialsCell = new UICheckBoxCell(UIResources.lblPromptForCredentialsBeforeGoingOffline, 400);
            promptForCredentialsCell.NativeButton.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("promptForCredentialsBeforeGoingOffline"), null);
            promptForCredentialsCell.NativeButton.Bind(new NSString("enabled"), this, new NSString("showPromptForCredentials"), null);
            row3.AddCell(promptForCredentialsCell);

            UICheckBoxCell promptForTwoFactorCell = new UICheckBoxCell(UIResources.lblPromptForTwoFactorBeforeGoingOffline);
            promptForTwoFactorCell.NativeButton.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("promptForTwoFactorBeforeGoingOffline"), null);
            promptForTwoFactorCell.NativeButton.Bind(new NSString("enabled"), this, new NSString("showTwoFactorPrompt"), null);
            row4.AddCell(promptForTwoFactorCell);

            return uiGrid.GetView();
        }
    }

    /// <summary>
    /// Path tab: a text field for the default templates folder and a browse button that opens a
    /// directory panel. A valid choice is written back into the model.
    /// </summary>
    public class DataSourceSettingsPathTabViewController: BgalvoTecSourceSettingsViewController
    {
        #region Variables

        /// <summary>
        /// Kept as a field for two reasons. Release uses it to remove the click handler, and
        /// AwakeFromNib uses a non-null value to tell that InitUI has already run, so no second
        /// grid is stacked on the view and the handler is not attached twice.
        /// </summary>
        private UIButtonCell fileBrowseButton;
        #endregion
        
        #region Constructors

        // Called when created from unmanaged code
        public DataSourceSettingsPathTabViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DataSourceSettingsPathTabViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public DataSourceSettingsPathTabViewController() : base("DataSourceSettingsPathTabViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        /// <summary>
        /// Unlike the other tabs, this one builds its grid in both LoadView and AwakeFromNib. Any
        /// change to the layout has to be made in both places.
        /// </summary>
        public override void LoadView()
        {
            View = new BaseView();
            var nsView = this.InitUI();
            View.AddSubview (nsView);
            View.AddConstraints(new []
            {
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        /// <summary>
        /// The grid is built here only when LoadView has not already built one.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Reading View runs LoadView when needed, which builds the grid itself.
            if (View == null || fileBrowseButton != null)
            {
                return;
            }

            var nsView = this.InitUI();
            View.AddSubview(nsView);
            View.AddConstraints(new []
            {
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
            });
        }

        /// <summary>
        /// Cleanup stops if the base class reports false; the handler is then left attached. Only
        /// after the base succeeds is the handler added in InitUI removed, so the button no longer
        /// holds a reference back to this controller.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }
            
            fileBrowseButton.Activated -= FileBrowseButton_Activated;
            return true;
        }

        /// <summary>
        /// ContinuouslyUpdatesValue pushes each keystroke in the path field into the model, not
        /// only when editing ends.
        /// </summary>
        private NSView InitUI()
        {
            NSObjectExtensions.BindingOptions bindingsOptions = new NSObjectExtensions.BindingOptions{ ContinuouslyUpdatesValue = true };

            Daldevel.UIGrid.UIGrid uiGrid = new Daldevel.UIGrid.UIGrid(string.Empty);
            Daldevel.UIGrid.UIRow row = uiGrid.CreateBox(null).CreateRow(32, null);
            UILabelCell labelCell = new UILabelCell(UIResources.lblDefaultTemplates, 200, true);
            row.AddCell(labelCell);

            UITextFieldCell textFieldCell = new UITextFieldCell(400);
            textFieldCell.NativeTextField.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("defaultTemplatePath"), bindingsOptions);
            textFieldCell.RightPadding = 1;
            row.AddCell(textFieldCell);
            
            // The button uses the system action template image. The field's RightPadding of 1 and
            // the button's LeftPadding of 0 keep the button tight against the field.
            fileBrowseButton = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            fileBrowseButton.Activated += FileBrowseButton_Activated;
            fileBrowseButton.LeftPadding = 0;
            row.AddCell(fileBrowseButton);

            return uiGrid.GetView();
        }

        private void FileBrowseButton_Activated(object sender, EventArgs e)
        {
            // PathSelect is passed as the callback that receives the chosen paths, and the model's
            // current template path is passed along with the other settings of the panel.
            DialogHelper.ShowOpenDirectoryPanel(false, true, PathSelect, DataSourceSettingsModel.DefaultTemplatePath, true);
        }

        /// <summary>
        /// Handles the panel's result. Only the first entry is used, and the model changes only if
        /// that entry names an existing directory.
        /// </summary>
        private void PathSelect(string[] filenames)
        {
            // A null or empty array, a blank first entry or a path that is not an existing
            // directory all return with the model unchanged. For example, ["/Users/me/Templates"]
            // for an existing folder is accepted, while [""] or a file path is ignored.
            if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrWhiteSpace(filenames[0]) || !Directory.Exists(filenames[0]))
            {
                return;
            }

            // Setting the model property is the only step; the path field reflects it only through
            // its binding to the model.
            DataSourceSettingsModel.DefaultTemplatePath = filenames[0];
        }
    }

    /// <summary>
    /// Type settings tab: a titled box of session options, including an auto-close timeout in
    /// minutes, and a titled synchronizer box with one checkbox.
    /// </summary>
    public class DatasourceSettingsTypeSettingsTabViewController : BgalvoTecSourceSettingsViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public DatasourceSettingsTypeSettingsTabViewController(IntPtr handle) : base(handle)
        {
        }
        
        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public DatasourceSettingsTypeSettingsTabViewController(NSCoder coder) : base(coder)
        {
        }

        // Call to load from the XIB/NIB file
        public DatasourceSettingsTypeSettingsTabViewController() : base("DatasourceSettingsTypeSettingsTabViewController", NSBundle.MainBundle)
        {
        }

        #endregion

        public override void LoadView()
        {
            var nsView = this.InitUI();
            View = new BaseView();
            View.AddSubview (nsView);
            View.AddConstraints(new []
            {
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, View, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(nsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1, 0)
            });
        }
        
        #region Private

        private NSView InitUI()
        {
            Daldevel.UIGrid.UIGrid uiGrid = new Daldevel.UIGrid.UIGrid(string.Empty);
            // Boxes appear in the order they are created, so type settings sit above
            // synchronizers. Each box gets its title from UIResources.
            UIBox typeSettingsuiBox = uiGrid.CreateBox(UIResources.gbTypeSettings);
            UIBox synchronizerUIBox = uiGrid.CreateBox(UIResources.gbSynchronizers);
            
            // Three checkbox rows and one 32-high row are created up front, fixing their order:
            // the auto-close checkbox, number field and stepper share the last row.
            var typeSettingsrow1 = typeSettingsuiBox.CreateCheckboxRow();
            var typeSettingsrow2 = typeSettingsuiBox.CreateCheckboxRow();
            var typeSettingsrow3 = typeSettingsuiBox.CreateCheckboxRow();
            var typeSettingsrow4 = typeSettingsuiBox.CreateRow(32, null);
            
            var synchronizerrow1 = synchronizerUIBox.CreateCheckboxRow();

            UICheckBoxCell enableConnectionAfterExpirationCell = new UICheckBoxCell(UIResources.chkEnableConnectionAfterExpiration);
            enableConnectionAfterExpirationCell.NativeButton.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("enableConnectionAfterExpiration"), null);
            typeSettingsrow1.AddCell(enableConnectionAfterExpirationCell);

            UICheckBoxCell loadCredentialsInSessionsCell = new UICheckBoxCell(UIResources.lblLoadCredentialsInSessions);
            loadCredentialsInSessionsCell.NativeButton.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("loadCredentialsInSessions"), null);
            typeSettingsrow2.AddCell(loadCredentialsInSessionsCell);

            UICheckBoxCell loadSessionToolInSessionsCell = new UICheckBoxCell(UIResources.lblLoadSessionToolInSessions);
            loadSessionToolInSessionsCell.NativeButton.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("loadSessionToolInSessions"), null);
            typeSettingsrow3.AddCell(loadSessionToolInSessionsCell);

            // The 300-wide checkbox is given a top padding of 9 inside the 32-high row it shares
            // with the number field and stepper.
            UICheckBoxCell autoCloseCell = new UICheckBoxCell(UIResources.lblAutomaticallyClose, 300){TopPadding = 9};
            autoCloseCell.NativeButton.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("isAutomaticCloseSessionAfter"), null);
            typeSettingsrow4.AddCell(autoCloseCell);

            // The number field is 150 wide, with the same 0 and 60000 bounds as its stepper. For
            // example, typing 120 stores 120 in the model and moves the stepper to 120, and
            // clearing the field stores 0.
            var automaticallyCloseNumberCell = new UINumFieldCell(150, 0, 60000){RightPadding = 1};
            var automaticallyCloseStepperCell = new UIStepperCell(0, 60000);
            
            // The same arrangement as the offline expiry: the field and the stepper share
            // "automaticallyCloseSessionAfter", and an empty field is stored as 0.
            automaticallyCloseNumberCell.NativeTextField.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("automaticallyCloseSessionAfter"), new NSObjectExtensions.BindingOptions{ContinuouslyUpdatesValue = true, ValueTransformer = new NullToZeroTransformer()});
            automaticallyCloseStepperCell.NativeStepper.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("automaticallyCloseSessionAfter"), null);
            typeSettingsrow4.AddCell(automaticallyCloseNumberCell);
            typeSettingsrow4.AddCell(automaticallyCloseStepperCell);

            UILabelCell minutesLabelCell = new UILabelCell(UIResources.lblMinutes, 40, false);
            typeSettingsrow4.AddCell(minutesLabelCell);

            // The only control in the synchronizer box, bound to a boolean key on the model like
            // the checkboxes above it.
            UICheckBoxCell enableSynchronizationByNonAdministratorsCell = new UICheckBoxCell(UIResources.lblEnableSynchronizationByNonAdministrators);
            enableSynchronizationByNonAdministratorsCell.NativeButton.Bind(new NSString("value"), DataSourceSettingsModel, new NSString("enableSynchronizationByNonAdministrators"), null);
            synchronizerrow1.AddCell(enableSynchronizationByNonAdministratorsCell);

            // The grid's view is returned unattached; LoadView adds it to View and pins it to
            // View's edges.
            return uiGrid.GetView();
        }
        #endregion
    }
}
