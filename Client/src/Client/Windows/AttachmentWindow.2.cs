/*
 * Edits one attachment in a modal GTK dialog: the widgets are filled from an AttachmentItem, and
 * OK writes them back into that same item. A tree view lists the document-type descriptors sorted
 * by name, and selecting a row sets the item's document type, sub-type and PDF and embedded-view
 * flags before the widgets are refreshed. LoadData ends by selecting the row for the item's type,
 * found from an initial file's extension when one was given. Browsing for a file updates the
 * widgets and the item together and may pick the type from the extension.
 */
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;

namespace Client.Windows
{
    [SuppressMessage("ReSharper", "RedundantIfElseBlock")]
    public class AttachmentWindow : BaseModalDialog
    {
        /// <summary>
        /// Column indexes of storeDocumentTypes: each row holds the name, the small icon as a
        /// pixbuf, and the DocumentTypeDescriptor object itself.
        /// </summary>
        private const int NAME = 0;
        private const int ICON = 1;
        private const int DOCUMENTTYPEDESCRIPTOR = 2;
        /// <summary>
        /// Column of storePDFViewers that holds the PDFViewerType value read back when OK is
        /// pressed.
        /// </summary>
        private const int PDFVIEWERVALUE = 1;
        private const int GROUPINFOENTITY = 1;

        [Gtk.Builder.Object] private readonly Gtk.Button butRevealPasword = null;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkViewEmbedded = null;
        [Gtk.Builder.Object] private readonly Gtk.CheckButton chkAllowExport = null;
        [Gtk.Builder.Object] private readonly Gtk.ComboBox cbPDFViewer = null;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtFileName = null;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtTitle = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblCreationDateValue = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblCreatedByValue = null;
        [Gtk.Builder.Object] private readonly Gtk.Label lblFilesizeValue = null;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storeDocumentTypes = null;
        [Gtk.Builder.Object] private readonly Gtk.ListStore storePDFViewers = null;
        [Gtk.Builder.Object] private readonly Gtk.SizeGroup sgPDF = null;
        [Gtk.Builder.Object] private readonly Gtk.TextView txtDescription = null;
        [Gtk.Builder.Object] private readonly Gtk.TreeView tvDocumentType = null;

        private readonly AttachmentItem attachmentItem;
        private readonly string initialFileName;
        private readonly bool isNew;
        private readonly Connection loadedConnection;
        private DocumentConnection document;

        private PasswordEntry txtPasswordEntry;
        private PasswordStrengthEntry txtPasswordStrength;

        /// <summary>
        /// Derived in OnSelectionChanged and only pushed to the widgets by LoadData.
        /// </summary>
        private bool canViewEmbedded;
        private bool isPDF;
        /// <summary>
        /// Stays false during construction, so OnSelectionChanged does not copy half-filled widgets
        /// back into the item.
        /// </summary>
        private bool isLoaded;

        public AttachmentWindow(AttachmentItem attachmentItem, bool isNew, Connection loadedConnection, string fileName = "") : this(attachmentItem, isNew, loadedConnection, fileName, BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Windows/AttachmentWindow.cs"))
        {

        }

        private AttachmentWindow(AttachmentItem attachmentItem, bool isNew, Connection loadedConnection, string fileName, Gtk.Builder builder) : base(builder.GetRawOwnedObject("AttachmentWindow"))
        {
            // Autoconnect fills the builder-bound fields and must run before any of them is used
            // below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.attachmentItem = attachmentItem;
            this.isNew = isNew;
            initialFileName = fileName;
            this.loadedConnection = loadedConnection;
            txtPasswordEntry = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPasword")));

            ActionManager.ResolvePasswords(this.loadedConnection, this.attachmentItem);
            txtPasswordStrength = new PasswordStrengthEntry(builder.GetRawOwnedObject("txtPasswordStrength"), txtPasswordEntry);

            // The store has to be filled before LoadData, because LoadData selects the matching
            // row in it.
            RegisterDescriptors();
            LoadData(this.attachmentItem);
            isLoaded = true;
        }

        /// <summary>
        /// Re-reads column 2 of the selected row on every access and gives null when nothing is
        /// selected.
        /// </summary>
        private DocumentTypeDescriptor DocumentTypeDescriptor
        {
            get
            {
                if (tvDocumentType.Selection.CountSelectedRows() > 0)
                {
                    tvDocumentType.Selection.GetSelected(out var iter);
                    return storeDocumentTypes.GetValue(iter, DOCUMENTTYPEDESCRIPTOR) as DocumentTypeDescriptor;
                }
                return null;
            }
        }

        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // Without a selected descriptor, the item is left unchanged, but the widgets are still
            // reloaded from it below.
            if (attachmentItem != null && DocumentTypeDescriptor != null)
            {
                attachmentItem.Document.DocumentType = DocumentTypeDescriptor.ToConnectionDocumentType(DocumentTypeDescriptor.TypeValue);
                attachmentItem.Document.ConnectionSubType = DocumentTypeDescriptor.SubType;

                isPDF = attachmentItem.Document.DocumentType == DocumentConnectionType.PDF;
                // Embedded viewing is offered only when the descriptor supports both embedded and
                // external use.
                canViewEmbedded = DocumentTypeDescriptor.SupportEmbedded && DocumentTypeDescriptor.SupportExternal;

                // Once loaded, the user's current edits are copied into the item first, because
                // LoadData then overwrites every widget from the item and would otherwise discard
                // them.
                if (isLoaded)
                {
                    attachmentItem.Filename = txtFileName.Text;
                    attachmentItem.Title = txtTitle.Text;
                    attachmentItem.Description = txtDescription.Buffer.Text;
                    attachmentItem.Password = txtPasswordEntry.Password;
                }
            }

            LoadData(attachmentItem);
        }

        private void AddDocumentType(IConnectionTypeDescriptor typeDescriptor)
        {
            // Rows are added only for DocumentTypeDescriptor instances, so the cast in
            // SetDocumentType(DocumentConnectionType) holds for every row.
            if (!(typeDescriptor is DocumentTypeDescriptor par)) return;

            storeDocumentTypes.AppendValues(typeDescriptor.Name, typeDescriptor.DefaultSmallImage.ToPixbuf(), par);
        }

        private void OnButBrowse(object sender, EventArgs args)
        {
            // With no type selected, the open panel falls back to showing all files.
            var filter = FilterConsts.ALL_FILES_FILTER;
            if (DocumentTypeDescriptor != null)
            {
                filter = DocumentTypeDescriptor.Filter;
            }

            UIManager.ShowOpenPanel(filter, false, (filenames) =>
            {
                // A cancelled or empty choice leaves both the widgets and the item untouched.
                if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrEmpty(filenames[0])) return;

                try
                {
                    txtFileName.Text = filenames[0];

                    if (string.IsNullOrEmpty(txtTitle.Text))
                    {
                        txtTitle.Text = Path.GetFileNameWithoutExtension(filenames[0]);
                    }

                    lblFilesizeValue.Text = FormatManager.FormatByteToString((long)Daldevel.Hub.Interoperability.Common.FileUtils.GetFileSize(filenames[0]));

                    attachmentItem.Filename = filenames[0];

                    if (string.IsNullOrEmpty(attachmentItem.Title))
                    {
                        attachmentItem.Title = Path.GetFileNameWithoutExtension(filenames[0]);
                    }

                    var fileSize = (long)Daldevel.Hub.Interoperability.Common.FileUtils.GetFileSize(filenames[0]);
                    // The size is capped to fit an int: a 3 GB file is stored as 2147483647, while
                    // the label above shows the full size.
                    attachmentItem.Size = fileSize > int.MaxValue ? int.MaxValue : Convert.ToInt32(fileSize);

                    // Document type descriptor will auto-select accordingly to the filename
                    // If we already have a descriptor no need to guess
                    if (attachmentItem.Document.DocumentType != DocumentConnectionType.Other || !Path.HasExtension(filenames[0]))
                    {
                        return;
                    }

                    SetDocumentType(filenames[0]);

                    // Refreshes the widgets after the type row has been selected.
                    LoadData(attachmentItem);
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
                }
            });
        }

        private void OnButOk(object sender, EventArgs args)
        {
            if (!ValidateData()) return;

            attachmentItem.Filename = txtFileName.Text;
            attachmentItem.Title = txtTitle.Text;
            attachmentItem.Password = txtPasswordEntry.Password;
            attachmentItem.Description = txtDescription.Buffer.Text;
            attachmentItem.Document.AllowExport = chkAllowExport.Active;

            // If no PDF viewer row is active, the click stops here and the dialog does not
            // respond.
            if (!cbPDFViewer.GetActiveIter(out Gtk.TreeIter iter))
            {
                return;
            }

            attachmentItem.Document.PDFViewer = (PDFViewerType)storePDFViewers.GetValue(iter, PDFVIEWERVALUE);

            Respond(Gtk.ResponseType.Ok);
        }

        /// <summary>
        /// Fills every widget from the item and then selects a document-type row, so it runs both
        /// at construction and after each selection or browse.
        /// </summary>
        private void LoadData(AttachmentItem item)
        {
            if (item == null) return;

            txtFileName.Text = item.Filename;
            txtTitle.Text = item.Title;
            txtDescription.Buffer.Text = item.Description;
            lblFilesizeValue.Text = item.FormattedSize;
            lblCreatedByValue.Text = item.CreatedBy;
            lblCreationDateValue.Text = item.FormattedLocalCreationDate;
            txtPasswordEntry.Password = attachmentItem.Password;
            chkAllowExport.Active = item.Document.AllowExport;

            // Rebuilds the viewer combo with the two viewer types and activates the one stored on
            // the document.
            WidgetUtils.PopulateLocalized(cbPDFViewer, value => value == item.Document.PDFViewer, new[] { PDFViewerType.Embedded, PDFViewerType.External });

            chkViewEmbedded.Active = canViewEmbedded;

            // The widgets in the PDF size group are shown only while the selected type is PDF.
            foreach (Gtk.Widget widget in sgPDF.Widgets)
            {
                widget.Visible = isPDF;
            }

            // Each call reapplies the initial file to the item; the widgets were filled above, so
            // they show these values only after a later LoadData call, such as the one
            // OnSelectionChanged makes.
            if (!string.IsNullOrEmpty(initialFileName))
            {
                attachmentItem.Filename = initialFileName;
                attachmentItem.Title = Path.GetFileNameWithoutExtension(initialFileName);
                attachmentItem.Size = Convert.ToInt32((long)Daldevel.Hub.Interoperability.Common.FileUtils.GetFileSize(initialFileName));
                attachmentItem.CreatedBy = SecurityManager.CurrentWindowsUserName;

                // The string overload returns true when a type matched the extension; otherwise
                // the item's stored type is applied afterwards.
                if (SetDocumentType(initialFileName))
                {
                    return;
                }
            }

            SetDocumentType(item.Document.DocumentType);
        }

        private void RegisterDescriptors()
        {
            var descriptors = ConnectionTypeService.GetDescriptors(ConnectionType.Document);
            // Ordinal comparison is case-sensitive, so a name starting with "Z" sorts before one
            // starting with "a".
            Array.Sort(descriptors, (a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));

            foreach (var descriptor in descriptors)
            {
                AddDocumentType(descriptor);
            }
        }

        /// <summary>
        /// Returns whether a descriptor's filter matched the extension. For "Report.PDF" the
        /// extension ".PDF" becomes "PDF" and is compared in upper case with each filter entry, so
        /// an entry must equal the bare extension with no dot; the first matching descriptor wins.
        /// </summary>
        private bool SetDocumentType(string fileName)
        {
            var found = false;

            var fileExtensionAsFilter = Path.GetExtension(fileName);

            if (string.IsNullOrEmpty(fileExtensionAsFilter)) return false;

            // Remove dot
            fileExtensionAsFilter = fileExtensionAsFilter.Substring(1);

            // Looks in DocumentTypeService rather than in the tree store, so it still returns true
            // when no store row has the matched type, and in that case nothing is selected.
            var descriptors = DocumentTypeService.Descriptors;

            DocumentTypeDescriptor foundDescriptor = null;
            foreach (var descriptor in descriptors)
            {
                if (descriptor.Filter.Any(f => f.ToUpper() == fileExtensionAsFilter.ToUpper()))
                {
                    found = true;
                    foundDescriptor = descriptor;
                    break;
                }
            }

            if (!found) return false;

            SetDocumentType(foundDescriptor.ConnectionType);
            return true;
        }

        private void SetDocumentType(DocumentConnectionType documentType)
        {
          // Returning true from the callback stops the walk, so only the first row with a matching
          // type is selected; with no match, the selection is left as it was.
          storeDocumentTypes.Foreach((model, path, iter) =>
            {
                if (documentType != ((DocumentTypeDescriptor)model.GetValue(iter, DOCUMENTTYPEDESCRIPTOR)).ConnectionType)
                {
                    return false;
                }

                tvDocumentType.Selection.SelectIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Checks the widgets: title and file name come from the entries, and the
        /// file must exist only for a new attachment.
        /// </summary>
        private bool ValidateData()
        {
            // A null item fails with no message shown.
            if (this.attachmentItem == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(txtTitle.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheTitleIsRequired);
                return false;
            }

            // An existing attachment passes even when its path is missing; for a new one, a
            // non-empty path that does not exist also gets the filename-required message.
            if (isNew && !System.IO.File.Exists(txtFileName.Text))
            {
                UIService.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
                return false;
            } 
            
            return true;
        }
    }
}
