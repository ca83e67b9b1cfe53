/*
 * Builds the advanced WebDAV settings tab in code rather than from a nib. It lays out an
 * auto-refresh timeout, logging checkboxes and a log path with a browse button on a UIGrid. Every
 * control is tied to the connection model through Cocoa bindings on key paths under this
 * controller, so edits flow to the model without manual copying. The browse button opens a panel
 * whose callback writes the chosen path back to the model, and Release unhooks that button's
 * handler.
 */
using System;

using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;

using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager
{
    public class WebDavAdvancedTabViewController : BgalvoTecSourceViewController
    {
        /// <summary>
        /// Kept as a field only so that Release can detach the Activated handler wired in LoadView;
        /// it stays null if LoadView never ran.
        /// </summary>
        UIButtonCell m_BrowseButtonCell;
        public WebDavAdvancedTabViewController(WebDavConnectionDataSource model) : base(model)
        {
        }

        /// <summary>
        /// Narrows the base property with an as-cast, so the getter yields null whenever the stored
        /// source is not a WebDavConnectionDataSourceModel.
        /// </summary>
        public new WebDavConnectionDataSourceModel ConnectionDataSource
        {
            get { return base.ConnectionDataSource as WebDavConnectionDataSourceModel; }
            set { base.ConnectionDataSource = value; }
        }

        public override void LoadView()
        {
            Daldevel.UIGrid.UIGrid grid = new Daldevel.UIGrid.UIGrid(Class.Name);

            UIBox box = grid.CreateBox();

            // Runs IsReadOnly through the standard Cocoa negate transformer, so controls bound for
            // "enabled" are enabled only while the source is not read-only, and controls bound for
            // "hidden" are hidden while logging is off.
            NSObjectExtensions.BindingOptions negateOptions = new NSObjectExtensions.BindingOptions()
            {
                ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName
            };

            // ContinuouslyUpdatesValue pushes every keystroke to the model instead of waiting for
            // editing to end.
            NSObjectExtensions.BindingOptions nullToZeroOptions = new NSObjectExtensions.BindingOptions()
            {
                ContinuouslyUpdatesValue = true,
                ValueTransformer = new NullToZeroTransformer()
            };

            UINumFieldCell refreshTimeoutField = new UINumFieldCell(50, 0, 1000)
            {
                RightPadding = 1
            };
            // The field and the stepper below are bound to the same RefreshTimeout key path, so
            // either control can change the timeout and both display the model's value.
            refreshTimeoutField.NativeTextField.Bind("value", this, "connectionDataSource.RefreshTimeout", nullToZeroOptions);
            refreshTimeoutField.NativeTextField.Bind("enabled", this, "connectionDataSource.IsReadOnly", negateOptions);

            UIStepperCell refreshTimeoutStepper = new UIStepperCell(0, 1000);
            refreshTimeoutStepper.NativeStepper.Bind("value", this, "connectionDataSource.RefreshTimeout", null);
            refreshTimeoutStepper.NativeStepper.Bind("enabled", this, "connectionDataSource.IsReadOnly", negateOptions);

            UILabelCell secondsLabel = new UILabelCell(UIResources.lblSec, false);
            secondsLabel.NativeLabel.Alignment = NSTextAlignment.Left;

            UIRow row0_1 = box.CreateStandardRow(new UILabelCell(UIResources.lblAutoRefresh, 250), refreshTimeoutField, refreshTimeoutStepper, secondsLabel);

            UICheckBoxCell logEnabledCheckBox = new UICheckBoxCell(UIResources.lblLogEnabled);
            logEnabledCheckBox.NativeButton.Bind("value", this, "connectionDataSource.IsLogEnabled", null);
            logEnabledCheckBox.NativeButton.Bind("enabled", this, "connectionDataSource.IsReadOnly", negateOptions);

            // The 250-wide spacer matches the width passed to the label cells, so the checkbox
            // starts in the same column as the other rows' controls.
            UIRow row1 = box.CreateCheckboxRow(new UISpaceCell(250), logEnabledCheckBox);

            UICheckBoxCell verboseCheckBox = new UICheckBoxCell(UIResources.lblVerbose);
            verboseCheckBox.NativeButton.Bind("value", this, "connectionDataSource.IsLogVerbose", null);
            verboseCheckBox.NativeButton.Bind("enabled", this, "connectionDataSource.IsReadOnly", negateOptions);
            // Verbose logging is only offered while logging itself is enabled.
            verboseCheckBox.NativeButton.Bind("hidden", this, "connectionDataSource.IsLogEnabled", negateOptions);

            UIRow row2 = box.CreateCheckboxRow(new UISpaceCell(250), verboseCheckBox);
            
            UILabelCell logToFileLabel = new UILabelCell(UIResources.lblLogToFile, 250);
            logToFileLabel.NativeLabel.Bind("hidden", this, "connectionDataSource.IsLogEnabled", negateOptions);

            UITextFieldCell logPathField = new UITextFieldCell()
            {
                RightPadding = 1
            };
            // Typing updates LogPath as it happens; a path picked through the browse button is
            // written to the same property.
            logPathField.NativeTextField.Bind("value", this, "connectionDataSource.LogPath", new NSObjectExtensions.BindingOptions()
            {
                ContinuouslyUpdatesValue = true
            });
            logPathField.NativeTextField.Bind("enabled", this, "connectionDataSource.IsReadOnly", negateOptions);
            logPathField.NativeTextField.Bind("hidden", this, "connectionDataSource.IsLogEnabled", negateOptions);

            m_BrowseButtonCell = new UIButtonCell(NSImage.ImageNamed(NSImageName.ActionTemplate), true);
            m_BrowseButtonCell.NativeButton.ToolTip = UIResources.butBrowseMac;
            m_BrowseButtonCell.NativeButton.Bind("enabled", this, "connectionDataSource.IsReadOnly", negateOptions);
            m_BrowseButtonCell.NativeButton.Bind("hidden", this, "connectionDataSource.IsLogEnabled", negateOptions);
            m_BrowseButtonCell.Activated += HandleBrowseActivated;

            UIRow row30 = box.CreateStandardRow(logToFileLabel, logPathField, m_BrowseButtonCell);

            // View has to be assigned before EmbedUnder, because the grid is placed inside this
            // 660 by 200 view.
            View = new BaseView(new global::CoreGraphics.CGRect(0, 0, 660, 200));

            NSScrollView scrollView = grid.EmbedUnder(View, null, null);
        }

        /// <summary>
        /// Base cleanup runs first; if it declines, this returns false right away and the handler
        /// stays attached.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            if (m_BrowseButtonCell != null)
            {
                m_BrowseButtonCell.Activated -= HandleBrowseActivated;
            }

            return true;
        }

        void HandleBrowseActivated(object sender, EventArgs e)
        {
            // Passes HandleLogPathSelected as the callback, so the selection reaches the model
            // only through that method.
            DialogHelper.ShowOpenPanel(new string[] { }, false, false, false, true, string.Empty, HandleLogPathSelected, false, true);
        }

        void HandleLogPathSelected(string[] paths)
        {
            // A cancelled or empty selection leaves the current log path unchanged.
            if (paths == null || paths.Length == 0)
                return;

            // Only the first path is used when several are returned.
            ConnectionDataSource.LogPath = paths[0];
        }
    }
}
