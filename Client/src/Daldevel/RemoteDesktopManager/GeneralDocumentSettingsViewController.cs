/*
 * Serves as the settings editor for many document types. It shows the tab that matches the
 * document's data mode, lets the user pick a file or open the current filename in a browser, and
 * publishes CanStoreInDatabase through KVO for bindings. AwakeFromNib does the work in a set
 * order: it may switch the data mode to EmbeddedInAttachment, then computes the IsNew and storage
 * flags, then observes the data mode. That observer keeps the selected tab in step with the mode
 * and clears Filename whenever the mode changes.
 */
using System;
using System.Linq;
using System.IO;

using Foundation;
using AppKit;

using Client;
using Client.Scaffolds;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

using Daldevel.MacUtils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Each EditorForTypeDescriptor attribute registers this one controller as the editor for
    /// another descriptor type, so all of them share the DocumentDefaultXibName layout.
    /// </summary>
    [Foundation.Register("GeneralDocumentSettingsViewController"), EditorForTypeDescriptor(typeof(CertificateDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(RichTextEditorDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(TextEditorDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(PowerPointDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(RDDDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(VisioDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(WordDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(TextPlainDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(VideoDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(EmailDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ExcelDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(SpreadsheetDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(DefaultDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(HtmlDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(PhonebookDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(ImageDocumentTypeDescriptor))]
    [EditorForTypeDescriptor(typeof(OneNoteDocumentTypeDescriptor))]
    public class GeneralDocumentSettingsViewController 
        : BaseSettingsViewController
    {
        #region Constructors

        // Called when created from unmanaged code
        public GeneralDocumentSettingsViewController(IntPtr handle) : base(handle)
        {
        }

        // Called when created directly from a XIB file
        [Export("initWithCoder:")]
        public GeneralDocumentSettingsViewController(NSCoder coder) : base(coder)
        {

        }

        // Call to load from the XIB/NIB file
        public GeneralDocumentSettingsViewController(IConnectionTypeDescriptor descriptor) 
            : base(descriptor, Constants.DocumentDefaultXibName, NSBundle.MainBundle)
        {
        }
        #endregion

        #region fields
        /// <summary>
        /// Backing field for CanStoreInDatabase, set only by FillDataFromConnection.
        /// </summary>
        bool _canStoreInDatabase;

        /// <summary>
        /// True only for RemoteDesktopDocument documents; its one use is in the CanStoreInDatabase
        /// formula.
        /// </summary>
        bool _embedDataInXml;
        #endregion

        #region Outlets
        [Outlet]
        NSTabViewItem embeddedInAttachmentTabItem { get; set; }

        [Outlet]
        NSTabViewItem linkTabItem { get; set; }

        [Outlet]
        NSTabView tabView { get; set; }

        [Outlet]
        NSTabViewItem urlTabItem { get; set; }
        #endregion

        [Export("canStoreInDatabase")]
        public bool CanStoreInDatabase
        {
            get
            {
                return _canStoreInDatabase;
            }
            set
            {
                // WillChangeValue and DidChangeValue bracket the assignment so bindings to
                // "canStoreInDatabase" see the new value; writing the field directly would leave
                // bound controls stale.
                WillChangeValue("canStoreInDatabase");
                _canStoreInDatabase = value;
                DidChangeValue("canStoreInDatabase");
            }
        }

        [Action("butBrowseClick:")]
        void butBrowseClick(NSObject sender)
        {
            var openPanel = new NSOpenPanel();
            openPanel.CanChooseFiles = true;
            openPanel.ReleasedWhenClosed = true;

            // The cast requires the descriptor to be a DocumentTypeDescriptor; a null or empty
            // Filter leaves every file type selectable.
            string[] filter = ((DocumentTypeDescriptor)ConnectionTypeDescriptor).Filter;
            if (filter != null && filter.Length > 0)
            {
                openPanel.AllowedFileTypes = filter;
            }

            // The sheet completes asynchronously; Filename is written only on OK, so cancelling
            // leaves it unchanged.
            openPanel.BeginSheet(View.Window, result => 
            {
                if (result == 1) // OK
                {
                    ConnectionModel.Document.Filename = openPanel.Url.Path;
                }
            });
        }

        [Action("butNavigateClick:")]
        void butNavigateClick(NSObject sender)
        {
            // Hands the current Filename to the web browser service as the address to open.
            ConnectionResult result = Kernel.WebBrowserService.OpenBrowser(ConnectionModel.Document.Filename);
        }

        /// <summary>
        /// Disposes and nulls each outlet, so a second call finds nulls and does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (tabView != null)
            {
                tabView.Dispose();
                tabView = null;
            }

            if (linkTabItem != null)
            {
                linkTabItem.Dispose();
                linkTabItem = null;
            }

            if (embeddedInAttachmentTabItem != null)
            {
                embeddedInAttachmentTabItem.Dispose();
                embeddedInAttachmentTabItem = null;
            }

            if (urlTabItem != null)
            {
                urlTabItem.Dispose();
                urlTabItem = null;
            }
        }

        public GeneralDocumentSettingsView View
        {
            // Throws InvalidCastException if the nib's view is not a GeneralDocumentSettingsView.
            get { return (GeneralDocumentSettingsView)base.View; }
        }

        private bool EmbedDataInXml
        {
            get { return _embedDataInXml; }
            set { _embedDataInXml = value; }
        }

        #region Overrides

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Copies IsNew as it stands before FillDataFromConnection recomputes it from Filename.
            ConnectionModel.Document.IsNew = IsNew;

            // A new document moves to EmbeddedInAttachment when private attachments are supported,
            // and any document in LocalFile mode always does; existing documents in other modes
            // keep their mode.
            if ((Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported && IsNew) 
                || ConnectionModel.Document.DocumentConnection.DocumentDataMode == DocumentDataMode.LocalFile)
            {
                ConnectionModel.Document.SetDocumentDataMode(DocumentDataMode.EmbeddedInAttachment);
            }


            FillDataFromConnection();

            // With the Initial option the callback also runs once right away, so the right tab is
            // selected as soon as the view opens.
            ObservingHandler.StartObserving(this, "connectionModel.Document.DocumentConnection.DocumentDataMode", NSKeyValueObservingOptions.Old | NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Initial, (keyPath, ofObject, change) =>
            {
                // Link and Url each have their own tab; every other mode, EmbeddedInAttachment
                // included, shows the embedded tab.
                switch (ConnectionModel.Document.DocumentConnection.DocumentDataMode)
                {
                    case DocumentDataMode.Link:
                        tabView.Select(linkTabItem);
                        break;
                    case DocumentDataMode.Url:
                        tabView.Select(urlTabItem);
                        break;
                    default:
                        tabView.Select(embeddedInAttachmentTabItem);
                        break;
                }

                // Filename is cleared only when both the old and the new values are present and
                // differ, for example when switching from Link to Url; the initial callback
                // carries no old value, so the loaded filename survives.
                if (change.TryGetValue(NSObject.ChangeOldKey, out var newValue) && newValue is EnumValueModel oldModel)
                {
                    if (change.TryGetValue(NSObject.ChangeNewKey, out var oldValue) && oldValue is EnumValueModel newModel)
                    {
                        if (oldModel.Value != newModel.Value)
                        {
                            ConnectionModel.Document.Filename = string.Empty;
                        }
                    }
                }

            });
        }

        void FillDataFromConnection()
        {
            // IsNew is true when Filename is null or empty.
            IsNew = string.IsNullOrEmpty(ConnectionModel.Document.Filename);

            EmbedDataInXml = ConnectionModel.Document.DocumentType == DocumentConnectionType.RemoteDesktopDocument;

            // For example, a new Remote Desktop document with no private-attachment support gives
            // true, because EmbedDataInXml is true; any document that already has a filename gives
            // false.
            CanStoreInDatabase = (Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource.Attachment.IsPrivateAttachmentSupported || EmbedDataInXml) && IsNew;

        }
        #endregion
    }
}
