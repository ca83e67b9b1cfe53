/*
 * Edits one attachment item in a modal dialog built from a builder layout: its file, title,
 * description, password, export flag, PDF viewer and document type. The constructor resolves the
 * item's passwords and fills the type list with descriptors sorted by name. It then calls
 * LoadData, which copies the item into the widgets and ends by selecting the item's type row.
 * Selecting a type, or browsing to a file whose type can be detected, writes into the item first
 * and then reloads the widgets from it, so the item is the one copy that survives each reload.
 * OnButOk validates the boxes, copies them into the item and responds Ok.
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
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using System;
using System.Linq;
using System.Reflection.PortableExecutable;
using Action = System.Action;

namespace Client.Windows
{
    public class AttachmentWindow : BaseModalDialog
	{
		/// <summary>
		/// Column indices of storeDocumentTypes, in the order AddDocumentType appends them: name,
		/// small icon, then the descriptor object itself.
		/// </summary>
		private const int NAME = 0;
		private const int ICON = 1;
		private const int DOCUMENTTYPEDESCRIPTOR = 2;

		/// <summary>
		/// Column of storePDFViewers that holds the PDFViewerType value OnButOk reads back.
		/// </summary>
		private const int PDFVIEWERVALUE = 1;

		private const int GROUPINFOENTITY = 1;

		[Builder.Object] private readonly Button butRevealPasword = null;

		[Builder.Object] private readonly CheckButton chkViewEmbedded = null;
		[Builder.Object] private readonly CheckButton chkAllowExport = null;
		[Builder.Object] private readonly ComboBox cbPDFViewer = null;
		[Builder.Object] private readonly Entry txtFileName = null;
		[Builder.Object] private readonly Entry txtTitle = null;
		[Builder.Object] private readonly Label lblCreationDateValue = null;
		[Builder.Object] private readonly Label lblCreatedByValue = null;
		[Builder.Object] private readonly Label lblFilesizeValue = null;
		[Builder.Object] private readonly ListStore storeDocumentTypes = null;
		[Builder.Object] private readonly ListStore storePDFViewers = null;
		[Builder.Object] private readonly SizeGroup sgPDF = null;
		[Builder.Object] private readonly TextView txtDescription = null;
		[Builder.Object] private readonly TreeView tvDocumentType = null;
		[Builder.Object] private readonly PasswordStrength txtPasswordStrength = null;

		private readonly AttachmentItem attachmentItem;
		/// <summary>
		/// When non-empty, every LoadData call overwrites the item's filename, title, size and
		/// creator from this file, including reloads after a type change.
		/// </summary>
		private readonly string initialFileName;
		private readonly bool isNew;
		private readonly Connection loadedConnection;

		private DocumentConnection document = null;
		private PasswordEntry txtPasswordEntry = null;
		/// <summary>
		/// Set by OnSelectionChanged from the selected descriptor and read by LoadData to tick
		/// chkViewEmbedded and show the PDF widgets.
		/// </summary>
		private bool canViewEmbedded = false;
		private bool isPDF = false;
		/// <summary>
		/// Stays false during the constructor's first load, so a selection change handled during
		/// that load does not copy the still-empty boxes into the item.
		/// </summary>
		private bool isLoaded = false;

		public AttachmentWindow(AttachmentItem attachmentItem, bool isNew, Connection loadedConnection, string fileName = "")
			: this(attachmentItem, isNew, loadedConnection, fileName, BuilderHelper.CreateBuilder())
		{
		}

		private AttachmentWindow(AttachmentItem attachmentItem, bool isNew, Connection loadedConnection, string fileName, Builder builder)
			: base(builder.GetRawOwnedObject("AttachmentWindow"))
		{
			builder.Autoconnect(this);
			BuilderHelper.Translate(this);

			this.attachmentItem = attachmentItem;
			this.isNew = isNew;
			this.initialFileName = fileName;
			this.loadedConnection = loadedConnection;

			this.txtPasswordEntry = new PasswordEntry(builder.GetRawOwnedObject("txtPassword"), new PasswordVisibilityButton(builder.GetRawOwnedObject("butRevealPasword")));

			// Runs before LoadData, which shows attachmentItem.Password in the password entry.
			ActionManager.ResolvePasswords(Engine, this.loadedConnection, this.attachmentItem);

			this.txtPasswordStrength.PasswordEntry = this.txtPasswordEntry;

			this.RegisterDescriptors();

			this.LoadData(this.attachmentItem);
			this.isLoaded = true;
		}

		/// <summary>
		/// Reads the descriptor column of the selected row, or returns null when no row is
		/// selected.
		/// </summary>
		private DocumentTypeDescriptor DocumentTypeDescriptor
		{
			get
			{
				if (this.tvDocumentType.Selection.CountSelectedRows() > 0)
				{
					this.tvDocumentType.Selection.GetSelected(out var selectedIter);
					return this.storeDocumentTypes.GetValue(selectedIter, DOCUMENTTYPEDESCRIPTOR) as DocumentTypeDescriptor;
				}

				return null;
			}
		}

		#region Event Handler

		private void OnSelectionChanged(object sender, EventArgs args)
		{
			if (this.attachmentItem is not null && this.DocumentTypeDescriptor is not null)
			{
				this.attachmentItem.Document.DocumentType = DocumentTypeDescriptor.ToConnectionDocumentType(this.DocumentTypeDescriptor.TypeValue);
				this.attachmentItem.Document.ConnectionSubType = this.DocumentTypeDescriptor.SubType;
				this.isPDF = this.attachmentItem.Document.DocumentType == DocumentConnectionType.Pdf;
				// Embedded viewing is offered only when the type supports both embedded and
				// external viewing.
				this.canViewEmbedded = this.DocumentTypeDescriptor.SupportEmbedded && this.DocumentTypeDescriptor.SupportExternal;

				// The reload below fills the boxes from the item, so the values typed so far are
				// kept in it first.
				if (this.isLoaded)
				{
					this.attachmentItem.Filename = this.txtFileName.Text;
					this.attachmentItem.Title = this.txtTitle.Text;
					this.attachmentItem.Description = this.txtDescription.Buffer.Text;
					this.attachmentItem.Password = this.txtPasswordEntry.Password;
				}
			}

			// Runs even when no descriptor is selected, so the widgets are still refreshed from
			// the item.
			this.LoadData(this.attachmentItem);
		}

		private void AddDocumentType(IConnectionTypeDescriptor typeDescriptor)
		{
			if (typeDescriptor is not DocumentTypeDescriptor descriptor)
			{
				return;
			}

			this.storeDocumentTypes.AppendValues(typeDescriptor.Name, typeDescriptor.DefaultSmallImage.ToPixbuf(), descriptor);
		}

		private void OnButBrowse(object sender, EventArgs args)
		{
			// Without a selected type the chooser shows all files; otherwise it shows the selected
			// type's filter.
			var filter = FilterConsts.ALL_FILES_FILTER;

			if (DocumentTypeDescriptor is not null)
			{
				filter = DocumentTypeDescriptor.Filter;
			}

			UIManager.ShowOpenPanel(filter, false,
				filenames =>
				{
					// A cancelled chooser or an empty first path leaves the dialog and item
					// unchanged.
					if (ArrayUtils.IsNullOrEmpty(filenames) || string.IsNullOrEmpty(filenames[0])) { return; }

					try
					{
						this.txtFileName.Text = filenames[0];

						if (string.IsNullOrEmpty(this.txtTitle.Text))
						{
							this.txtTitle.Text = System.IO.Path.GetFileNameWithoutExtension(filenames[0]);
						}

						this.lblFilesizeValue.Text = FormatManager.FormatByteToString(FileUtils.GetFileSize(filenames[0]));
						this.attachmentItem.Filename = filenames[0];

						if (string.IsNullOrEmpty(this.attachmentItem.Title))
						{
							this.attachmentItem.Title = System.IO.Path.GetFileNameWithoutExtension(filenames[0]);
						}

						var fileSize = FileUtils.GetFileSize(filenames[0]);
						// Size is clamped to fit an int, for example a 3,221,225,472-byte file is
						// stored as 2,147,483,647.
						this.attachmentItem.Size = fileSize > int.MaxValue ? int.MaxValue : Convert.ToInt32(fileSize);

						// The type is detected from the extension only while it is still Default (not chosen).
						// A type already chosen is kept.
						if (this.attachmentItem.Document.DocumentType != DocumentConnectionType.Default || !System.IO.Path.HasExtension(filenames[0]))
						{
							return;
						}

						// The item already holds the new path and title, so the reload after
						// selecting the detected type shows them instead of the old values.
						this.SetDocumentType(filenames[0]);
						this.LoadData(this.attachmentItem);
					}
					catch (Exception ex)
					{
						// Any failure while reading the file is logged and reported, and the
						// dialog stays open.
						LogManager.LogSilentError(ex);
						UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
					}
				}, null);
		}

		private void OnButOk(object sender, EventArgs args)
		{
			// Nothing is copied into the item unless the title and, for a new attachment, the file
			// pass validation.
			if (!this.ValidateData())
			{
				return;
			}

			this.attachmentItem.Filename = this.txtFileName.Text;
			this.attachmentItem.Title = this.txtTitle.Text;
			this.attachmentItem.Password = this.txtPasswordEntry.Password;
			this.attachmentItem.Description = this.txtDescription.Buffer.Text;
			this.attachmentItem.Document.AllowExport = this.chkAllowExport.Active;

			// Without an active viewer row the method returns before responding, so the dialog
			// stays open.
			if (!this.cbPDFViewer.GetActiveIter(out var pdfViewerA))
			{
				return;
			}

			this.attachmentItem.Document.PDFViewer = (PDFViewerType)this.storePDFViewers.GetValue(pdfViewerA, PDFVIEWERVALUE);

			this.Respond(ResponseType.Ok);
		}

		#endregion

		#region Methods

		/// <summary>
		/// Copies the item into every widget, then selects the type row; the selected type comes
		/// from initialFileName's extension when that is set, else from the item. A null item
		/// leaves the widgets as they are.
		/// </summary>
		private void LoadData(AttachmentItem item)
		{
			if (item is null)
			{
				return;
			}

			this.txtFileName.Text = item.Filename;
			this.txtTitle.Text = item.Title;
			this.txtDescription.Buffer.Text = item.Description;
			this.lblFilesizeValue.Text = item.FormattedSize;
			this.lblCreatedByValue.Text = item.CreatedBy;
			this.lblCreationDateValue.Text = item.FormattedLocalCreationDate;
			this.txtPasswordEntry.Password = this.attachmentItem.Password;
			this.chkAllowExport.Active = item.Document.AllowExport;

			// Only Default and Remote are offered; the entry equal to the item's current viewer
			// becomes the active one.
			cbPDFViewer.PopulateLocalized((PDFViewerType value) => value == item.Document.PDFViewer, new[]
			{
				PDFViewerType.Default,
				PDFViewerType.Remote
			});

			this.chkViewEmbedded.Active = this.canViewEmbedded;

			// The widgets grouped in sgPDF are shown only while the selected type is PDF.
			foreach (var pdfWidget in this.sgPDF.Widgets)
			{
				pdfWidget.Visible = this.isPDF;
			}

			if (!string.IsNullOrEmpty(this.initialFileName))
			{
				this.attachmentItem.Filename = this.initialFileName;
				this.attachmentItem.Title = System.IO.Path.GetFileNameWithoutExtension(this.initialFileName);
				this.attachmentItem.Size = Convert.ToInt32(FileUtils.GetFileSize(this.initialFileName));
				this.attachmentItem.CreatedBy = SecurityManager.CurrentWindowsUserName;

				// An extension that matches no descriptor falls back to the type already stored on
				// the item.
				if (!this.SetDocumentType(this.initialFileName))
				{
					this.SetDocumentType(item.Document.DocumentType);
				}

				return;
			}

			this.SetDocumentType(item.Document.DocumentType);
		}

		private void RegisterDescriptors()
		{
			var descriptors = ConnectionTypeService.GetDescriptors(ConnectionType.Document);

			// Ordinal comparison orders by character code, so an upper-case name such as "PDF"
			// sorts before a lower-case one such as "image".
			Array.Sort(descriptors, (a, b) => string.Compare(a.Name, b.Name, StringComparison.Ordinal));

			foreach (var descriptor in descriptors)
			{
				this.AddDocumentType(descriptor);
			}
		}

		/// <summary>
		/// Matches the file's extension against each document descriptor's filter entries and
		/// selects the first descriptor found. Returns false for a missing extension or when
		/// nothing matches.
		/// </summary>
		private bool SetDocumentType(string fileName)
		{
			var found = false;
			var fileExtensionAsFilter = System.IO.Path.GetExtension(fileName);

			if (string.IsNullOrEmpty(fileExtensionAsFilter))
			{
				return false;
			}

			// Drops the leading dot, so "report.Pdf" gives "Pdf", which is compared upper-cased
			// with every filter entry.
			fileExtensionAsFilter = fileExtensionAsFilter.Substring(1);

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

			if (!found)
			{
				return false;
			}

			this.SetDocumentType(foundDescriptor.ConnectionType);
			return true;
		}

		/// <summary>
		/// Selects the first row in the type list whose descriptor has this connection type; if no
		/// row matches, the selection stays as it was.
		/// </summary>
		private void SetDocumentType(DocumentConnectionType documentType)
		{
			this.storeDocumentTypes.Foreach((model, path, iter) =>
			{
				if (documentType == ((DocumentTypeDescriptor)model.GetValue(iter, DOCUMENTTYPEDESCRIPTOR)).ConnectionType)
				{
					this.tvDocumentType.Selection.SelectIter(iter);

					// Returning true stops the model's Foreach, so later rows are not examined.
					return true;
				}

				return false;
			});
		}

		/// <summary>
		/// Checks the text boxes, which OnButOk copies into the item once this passes. The file
		/// must exist only for a new attachment.
		/// </summary>
		private bool ValidateData()
		{
			if (this.attachmentItem is null)
			{
				return false;
			}

			if (string.IsNullOrEmpty(this.txtTitle.Text))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheTitleIsRequired);
				return false;
			}

			// An existing attachment passes without the file being on disk.
			if (this.isNew && !System.IO.File.Exists(this.txtFileName.Text))
			{
				Kernel.UIService.ShowValidationMessage(MsgResources.TheFilenameIsRequired);
				return false;
			}

			return true;
		}

		#endregion Methods
	}
}
