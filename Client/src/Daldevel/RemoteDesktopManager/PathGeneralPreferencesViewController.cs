/*
 * Builds the paths preferences page with four folder settings: application log, default save-as
 * document, default templates and recording downloads. Each setting is a text field plus a folder
 * button. Each field is bound to a key path under self.model with continuous updates, so every
 * keystroke reaches the model instead of waiting for editing to end. Each button opens an open
 * panel through DialogHelper, and its handler writes the first returned path to the matching Model
 * property. The page's preferred size comes from the grid's minimum size before the grid is
 * embedded into the view.
 */
using System;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class PathGeneralPreferencesViewController : BasePreferencesViewController
    {
        public override NSImage Icon
        {
            get
            {
                return NSImage.ImageNamed(AppkitConstants.NSImageNamePreferencesGeneral);
            }
        }
        
        public PathGeneralPreferencesViewController(ConnectionEngine engine) : base(engine)
        {
        }

        public override void LoadView()
        {
            base.LoadView();
            
            UIGrid.UIGrid grid = new UIGrid.UIGrid(this.Class.Name);
            UIBox folderBox = grid.CreateBox(UIResources.lblPaths);

            UITextFieldCell applicationLogPathField = new UITextFieldCell(450);
            // ContinuouslyUpdatesValue pushes each edit to the model immediately rather than only
            // when the field loses focus.
            applicationLogPathField.NativeTextField.Bind("value", this, "self.model.applicationLogPath", new BindingOptions { ContinuouslyUpdatesValue = true });
            applicationLogPathField.RightPadding = 1;
            UIButtonCell butBrowseApplicationLog = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
            // The handler is passed together with attach and detach lambdas, so
            // EventSubscriptionHandler can both hook it to the button's Activated event and unhook
            // it again.
            EventSubscriptionHandler.RegisterEventHandler(BrowseApplicationLogsPath,
                eventHandler => butBrowseApplicationLog.NativeButton.Activated += eventHandler,
                eventHandler => butBrowseApplicationLog.NativeButton.Activated -= eventHandler);

            // The row is label, then field, then browse button; the other three rows repeat this
            // layout.
            folderBox.CreateStandardRow(new UILabelCell(UIResources.lblApplicationLogPath, 200, true), applicationLogPathField, butBrowseApplicationLog);

            UITextFieldCell saveAsDocumentPath = new UITextFieldCell(450);
            saveAsDocumentPath.NativeTextField.Bind("value", this, "self.model.defaultSaveAsDocumentPath", new BindingOptions { ContinuouslyUpdatesValue = true });
            saveAsDocumentPath.RightPadding = 1;
            UIButtonCell butSaveAsDocument = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
            EventSubscriptionHandler.RegisterEventHandler(BrowseSaveAsDocument,
                eventHandler => butSaveAsDocument.NativeButton.Activated += eventHandler,
                eventHandler => butSaveAsDocument.NativeButton.Activated -= eventHandler);
                
            folderBox.CreateStandardRow(new UILabelCell(UIResources.lblSaveAsDocument, 200, true), saveAsDocumentPath, butSaveAsDocument);

            UITextFieldCell defaultTemplatePath = new UITextFieldCell(450);
            defaultTemplatePath.NativeTextField.Bind("value", this, "self.model.defaultTemplatePath", new BindingOptions { ContinuouslyUpdatesValue = true });
            defaultTemplatePath.RightPadding = 1;
            UIButtonCell butDefaultTemplate = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
            EventSubscriptionHandler.RegisterEventHandler(BrowseDefaultTemplate,
                eventHandler => butDefaultTemplate.NativeButton.Activated += eventHandler,
                eventHandler => butDefaultTemplate.NativeButton.Activated -= eventHandler);
                
            folderBox.CreateStandardRow(new UILabelCell(UIResources.lblDefaultTemplates, 200, true), defaultTemplatePath, butDefaultTemplate);

            UITextFieldCell recordingPath = new UITextFieldCell(450);
            recordingPath.NativeTextField.Bind("value", this, "self.model.downloadRecordingPath", new BindingOptions { ContinuouslyUpdatesValue = true });
            recordingPath.RightPadding = 1;
            UIButtonCell butRecording = new UIButtonCell(NSImage.ImageNamed(NSImageName.Folder), true);
            EventSubscriptionHandler.RegisterEventHandler(BrowseRecording,
                eventHandler => butRecording.NativeButton.Activated += eventHandler,
                eventHandler => butRecording.NativeButton.Activated -= eventHandler);
                
            folderBox.CreateStandardRow(new UILabelCell(UIResources.lblRecording, 200, true), recordingPath, butRecording);

            // Read before EmbedUnder, so the preferences window can size itself to fit all four
            // rows.
            this.PreferredContentSize = grid.GetMinimumSize();
            grid.EmbedUnder(this.View);
        }

        #region Initializing

        protected override void Initialize()
        {
            this.Title = UIResources.lblPaths;

            base.Initialize();
        }

        #endregion

        /// <summary>
        /// A cancelled or empty result (null or a zero-length array) leaves the setting unchanged.
        /// When several paths come back, only the first is kept.
        /// </summary>
        private void BrowseApplicationLogsPath(object sender, EventArgs e)
        {
            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, false, true, false, string.Empty, folderPaths =>
            {
                if (folderPaths != null && folderPaths.Length > 0)
                {
                    this.Model.ApplicationLogPath = folderPaths[0];
                }
            });
        }

        /// <summary>
        /// Same pattern as BrowseApplicationLogsPath, writing DefaultTemplatePath.
        /// </summary>
        private void BrowseDefaultTemplate(object sender, EventArgs e)
        {
            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, false, true, false, string.Empty, folderPaths =>
            {
                if (folderPaths != null && folderPaths.Length > 0)
                {
                    this.Model.DefaultTemplatePath = folderPaths[0];
                }
            });
        }

        /// <summary>
        /// Same pattern as BrowseApplicationLogsPath, writing DownloadRecordingPath.
        /// </summary>
        private void BrowseRecording(object sender, EventArgs e)
        {
            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, false, true, false, string.Empty, folderPaths =>
            {
                if (folderPaths != null && folderPaths.Length > 0)
                {
                    this.Model.DownloadRecordingPath = folderPaths[0];
                }
            });
        }

        /// <summary>
        /// Same pattern as BrowseApplicationLogsPath, writing DefaultSaveAsDocumentPath.
        /// </summary>
        private void BrowseSaveAsDocument(object sender, EventArgs e)
        {
            DialogHelper.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, false, true, false, string.Empty, folderPaths =>
            {
                if (folderPaths != null && folderPaths.Length > 0)
                {
                    this.Model.DefaultSaveAsDocumentPath = folderPaths[0];
                }
            });
        }
    }
}
