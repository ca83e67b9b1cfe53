/*
 * Shows a connection's private handbook-image attachments in a list and lets the user add images
 * from disk, delete them, save them to disk and preview them. RefreshImages rebuilds the list from
 * the data source, and each row keeps its AttachmentItem in a hidden column. Every handler reads
 * the selection through SelectedItems or SelectedItem, which return null when no row is selected.
 * Changing the selection enables the action buttons and loads a preview. Activating a row passes
 * the work to the Insert button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Helpers;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Key = Gdk.Key;

namespace Client.Windows.Handbook
{
	public class ConnectionHandbookImagesWindow : BaseModalDialog
	{
		[Builder.Object] readonly Button butCancel;
		[Builder.Object] readonly Button butDelete;
		[Builder.Object] readonly Button butDownload;
		[Builder.Object] readonly Button butInsert;
		[Builder.Object] readonly Button butOk;
		[Builder.Object] readonly ComboBox cbPages;
		[Builder.Object] readonly ListStore storeImages;
		[Builder.Object] readonly TreeView tvImages;
		[Builder.Object] readonly Gtk.Image imgPreview;

		readonly Connection connection;

		public ConnectionHandbookImagesWindow(Connection connection)
			: this(connection, BuilderHelper.CreateBuilder())
		{

		}

		/// <summary>
		/// Order matters here: connection must be assigned before RefreshImages, because that call
		/// queries attachments for it.
		/// </summary>
		ConnectionHandbookImagesWindow(Connection connection, Builder builder)
			: base(builder.GetRawOwnedObject("ConnectionHandbookImagesWindow"))
		{
			builder.Autoconnect(this);

			this.Translate();

			this.connection = connection;

			RefreshImages();
		}

		public AttachmentItem SelectedItem
		{
			// SelectedItems returns null when nothing is selected, so it is replaced by an empty
			// array before FirstOrDefault.
			get { return (SelectedItems ?? Array.Empty<AttachmentItem>()).FirstOrDefault(); }
		}

		/// <summary>
		/// Returns null rather than an empty array when no row is selected. Rows whose iterator
		/// cannot be resolved, or whose column does not hold an AttachmentItem, are skipped, so the
		/// result can be shorter than the selection.
		/// </summary>
		AttachmentItem[] SelectedItems
		{
			get
			{
				var rows = tvImages.Selection.GetSelectedRows(out var model);

				if (rows == null || rows.Length < 1) 
					return null;

				List<AttachmentItem> items = new List<AttachmentItem>();

				foreach (var row in rows)
				{
					if (!model.GetIter(out var iter, row))
						continue;

					if (model.GetValue(iter, IMAGES_ATTACHMENT_ITEM) is AttachmentItem item)
						items.Add(item);
				}

				return items.ToArray();
			}
		}

		void OnButAddCLick(object sender, EventArgs args)
		{
			string fileName = string.Empty;

			// Only the first chosen path is used. If the callback never sets fileName it stays
			// empty and the method returns early.
			UIManager.ShowOpenPanel(FilterConsts.IMAGE_FILTER, false, (strings) =>
			{
				fileName = strings[0];
			});

			if (string.IsNullOrEmpty(fileName))
				return;

			try
			{
				// Only the bare file name is stored, not the full path. The private HandbookImage
				// subtype is what lets GetPrivateAttachments in RefreshImages list it again.
				var attachment = new AttachmentItem() { ConnectionID = connection.ID, Filename = System.IO.Path.GetFileName(fileName), PrivateSubType = PrivateAttachmentType.HandbookImage.ToString(), IsPrivate = true };
				GroupConnectionTypeManager.EnsureNonVirtualGroup(connection);
				ConnectionManager.DataSource.Attachment.SaveAttachment(attachment, System.IO.File.ReadAllBytes(fileName));

				// Passing the new attachment makes RefreshImages select its row, matched by ID.
				RefreshImages(attachment);
			}
			catch (Exception ex)
			{
				// A failure while reading the file or saving is only logged, and no message is
				// shown to the user.
				LogManager.LogSilentError(ex);
			}
		}

		void OnButDeleteClick(object sender, EventArgs args)
		{
			// The selection is captured once, before any deletion changes the rows.
			var items = SelectedItems;

			if (items == null || items.Length < 1)
				return;

			if (!UIManager.ShowConfirmationMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedAttachments))
				return;

			foreach (var item in items)
			{
				ConnectionManager.DataSource.Attachment.DeleteAttachment(item);

				// Also drops the attachment's entry, keyed by its ID as a string, from the offline
				// embedded data when that data exists.
				if (item != null)
					connection.OfflineEmbeddedDataInfo?.RemoveDocumentationAttachment(item.ID.ToString());
			}

			// Remove all selected items. We need to loop on all items instead of deleting the selected item because Foreach can't use a changing tree
			storeImages.Foreach((model, path, iter) =>
			{
				if (model.GetValue(iter, IMAGES_ATTACHMENT_ITEM) is not AttachmentItem item)
					return false;

				if (!items.Contains(item)) 
					return false;

				storeImages.Remove(ref iter);
				// Returning false keeps the walk going, so every row matching a deleted item is
				// removed, not just the first.
				return false;
			});

			RefreshImages();
		}

		void OnButDownloadClick(object sender, EventArgs args)
		{
			var attachment = SelectedItem;

			if (attachment == null)
				return;

			// The suggested name is the attachment's stored file name. A null or empty result is
			// treated as a cancel.
			UIManager.ShowSavePanel(FilterConsts.IMAGE_FILTER, attachment.Filename, (fileName) =>
			{
				if (string.IsNullOrEmpty(fileName))
					return;

				try
				{
					var bytes = ConnectionManager.DataSource.Attachment.GetDocument(SelectedItem);
					System.IO.File.WriteAllBytes(fileName, bytes);
				}
				catch (Exception ex)
				{
					// Unlike adding, a download failure is shown in a modal error dialog. The
					// "{0}" format makes the exception message print literally.
					LogManager.LogDebug(ex);

					var errorDialog = new Gtk.MessageDialog(this, Gtk.DialogFlags.Modal, Gtk.MessageType.Error, Gtk.ButtonsType.Ok, false, "{0}", ex.Message);
					errorDialog.Run();
					errorDialog.Destroy();
				}
			});
		}

		void OnButRefreshClick(object sender, EventArgs args)
		{
			RefreshImages();
		}

		void OnTvImagesSelectionChanged(object sender, EventArgs args)
		{
			// All three actions need a selected attachment.
			butDelete.Sensitive = SelectedItem != null;
			butDownload.Sensitive = SelectedItem != null;
			butInsert.Sensitive = SelectedItem != null;

			if (SelectedItem == null)
			{
				imgPreview.Pixbuf = null;
				return;
			}

			// Each selection change fetches the full stored bytes and passes 128 as the size to
			// the image helper.
			imgPreview.Pixbuf = ImageManager.GetImageFromImageBytes(ConnectionManager.DataSource.Attachment.GetDocument(SelectedItem), 128);
		}

		void OnRowActivated(object sender, RowActivatedArgs args)
		{
			if (SelectedItem == null)
				return;

			// Double-click or Enter on a row reuses the Insert button's click handler.
			butInsert.Click();
		}

        /// <summary>
        /// The current selection is captured before Clear, because clearing the store drops it.
        /// TreeIter.Zero marks "no row matched", so when no ID matches nothing is selected.
        /// </summary>
        private void RefreshImages(AttachmentItem selectedAttachmentItem = null)
        {
            selectedAttachmentItem ??= SelectedItem;
            storeImages.Clear();
            var selectedIter = TreeIter.Zero;

            var images = ConnectionManager.DataSource.Attachment.GetPrivateAttachments(connection, PrivateAttachmentType.HandbookImage);

            foreach (var image in images)
            {
                var iter = storeImages.AppendValues(image.Filename, image);

                if (selectedAttachmentItem != null && image.ID == selectedAttachmentItem.ID)
                    selectedIter = iter;
            }

            if (!selectedIter.Equals(TreeIter.Zero))
                tvImages.Selection.SelectIter(selectedIter);
        }

        /// <summary>
        /// Column layout of storeImages: 0 holds the displayed file name, 1 holds the
        /// AttachmentItem object.
        /// </summary>
        const int IMAGES_NAME = 0;
		const int IMAGES_ATTACHMENT_ITEM = 1;
	}
}
