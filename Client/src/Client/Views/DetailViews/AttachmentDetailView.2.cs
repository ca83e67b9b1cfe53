/*
 * Shows and edits an attachment in a GTK frame loaded from a builder definition. The editable
 * fields are title, description and password; creator, modifier, dates and file size are shown
 * read-only. LoadDataInControls fills the widgets from an AttachmentItem, first resolving
 * sensitive values when the current data source requires it. SaveDataFromControls writes back only
 * the three editable fields. The IsNew and ReadOnly setters both rerun SetControlStates, and
 * browsing for a file fills the file name, a default title and the size label.
 */
using System;
using System.IO;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Views.DetailViews
{
    public class AttachmentDetailView : Gtk.Frame
    {
        /// <summary>
        /// Reads straight from the entry, so it reflects a browsed path at once;
        /// SaveDataFromControls never copies it into the item.
        /// </summary>
        public string FileName => txtFileName.Text;

        public bool IsNew
        {
            get => isNew;
            // The setter reapplies widget states immediately, so it can be set before or after
            // data is loaded.
            set { isNew = value; SetControlStates(); }
        }

        public bool ReadOnly
        {
            get => readOnly;
            set { readOnly = value; SetControlStates(); }
        }

        [Gtk.Builder.Object] private readonly Gtk.Button butBrowse;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtFileName;
        [Gtk.Builder.Object] private readonly Gtk.Entry txtTitle;
        [Gtk.Builder.Object] private readonly Gtk.Label lblCreatedBy;
        [Gtk.Builder.Object] private readonly Gtk.Label lblCreatedByValue;
        [Gtk.Builder.Object] private readonly Gtk.Label lblCreationDate;
        [Gtk.Builder.Object] private readonly Gtk.Label lblCreationDateTimeValue;
        [Gtk.Builder.Object] private readonly Gtk.Label lblFileSizeValue;
        [Gtk.Builder.Object] private readonly Gtk.Label lblModifiedByValue;
        [Gtk.Builder.Object] private readonly Gtk.Label lblModifiedDateValue;
        [Gtk.Builder.Object] private readonly Gtk.TextView txtDescription;

        private readonly Connection connection;

        private PasswordEntry txtPassword;

        private bool isNew;
        private bool readOnly;

        private AttachmentItem attachmentItem;

        public AttachmentDetailView(Connection connection) : this(connection, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// The builder object named "AttachmentDetailView" becomes this frame. Autoconnect binds
        /// the fields marked [Gtk.Builder.Object] and must run before any code that touches them.
        /// </summary>
        private AttachmentDetailView(Connection connection, Gtk.Builder builder) : base(builder.GetRawOwnedObject("AttachmentDetailView"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            // The password entry is wrapped together with its reveal button, both taken from the
            // same builder.
            txtPassword = new(builder.GetRawOwnedObject("txtPassword"),
                              new PasswordVisibilityButton(builder.GetRawOwnedObject("butReveal")));

        }

        /// <summary>
        /// On the non-null path the item is stored first, because ResolvePasswordForAttachment
        /// reads its ConnectionID from the field. Creation and modification details appear only
        /// when the matching user name is non-empty. The size appears only when it is positive:
        /// Size 0 leaves the label blank.
        /// </summary>
        public void LoadDataInControls(AttachmentItem attachmentItem)
        {
            // Null clears the fields but keeps the previously loaded item. The modified-by and
            // modified-date labels are cleared on this path as well.
            if (attachmentItem is null)
            {
                txtFileName.Text = string.Empty;
                txtDescription.Buffer.Text = string.Empty;
                txtTitle.Text = string.Empty;
                txtPassword.Password = string.Empty;
                lblCreatedByValue.Text = string.Empty;
                lblCreationDateTimeValue.Text = string.Empty;
                lblFileSizeValue.Text = string.Empty;
                lblModifiedByValue.Text = string.Empty;
                lblModifiedByValue.TooltipText = string.Empty;
                lblModifiedDateValue.Text = string.Empty;

                // Reapplies sensitivity and visibility so they match IsNew and ReadOnly even after
                // the fields are cleared.
                SetControlStates();

                return;
            }

            this.attachmentItem = attachmentItem;

            // Resolution runs before the item's password is copied into the entry a few lines
            // below, so any value it sets on the item is the one shown.
            ResolvePasswordForAttachment();

            txtTitle.Text = attachmentItem.Title;
            txtDescription.Buffer.Text = attachmentItem.Description;
            txtFileName.Text = attachmentItem.Filename;
            txtPassword.Password = attachmentItem.Password;

            if (string.IsNullOrEmpty(attachmentItem.CreatedBy))
            {
                lblCreatedByValue.Text = string.Empty;
                lblCreationDateTimeValue.Text = string.Empty;
            }
            else
            {
                lblCreatedByValue.Text = attachmentItem.CreatedBy;
                // Date and time are joined with a space: the date uses the application's
                // configured format and the time uses the current culture's short time pattern.
                lblCreationDateTimeValue.Text = attachmentItem.LocalCreationDate.ToString(FormatManager.GetDateFormat()) + " " + attachmentItem.LocalCreationDate.ToShortTimeString();
            }

            if (string.IsNullOrEmpty(attachmentItem.ModifiedUsername))
            {
                lblModifiedByValue.Text = string.Empty;
                lblModifiedByValue.TooltipText = string.Empty;
                lblModifiedDateValue.Text = string.Empty;
            }
            else
            {
                lblModifiedByValue.Text = attachmentItem.ModifiedUsername;
                // The tooltip carries the logged user name, while the label itself shows the
                // modified user name.
                lblModifiedByValue.TooltipText = attachmentItem.ModifiedLoggedUsername;
                lblModifiedDateValue.Text = attachmentItem.LocalModifiedDate.ToString(FormatManager.GetDateFormat()) + " " + attachmentItem.LocalModifiedDate.ToShortTimeString();
            }

            if (attachmentItem.Size > 0)
            {
                lblFileSizeValue.Text = FormatManager.FormatByteToString(attachmentItem.Size);
            }
            else
            {
                lblFileSizeValue.Text = string.Empty;
            }
        }

        /// <summary>
        /// A null item is ignored. File name and metadata are never written back, only title,
        /// description and password.
        /// </summary>
        public void SaveDataFromControls(AttachmentItem attachmentItem)
        {
            if (attachmentItem is null)
            {
                return;
            }

            attachmentItem.Title = txtTitle.Text;
            attachmentItem.Description = txtDescription.Buffer.Text;
            attachmentItem.Password = txtPassword.Password;
        }

        private void SetControlStates()
        {
            // Example: a new, writable attachment (isNew true, ReadOnly false) enables the file
            // entry and browse button. An existing attachment keeps both disabled even when
            // writable.
            txtFileName.Sensitive = isNew && !ReadOnly;
            butBrowse.Sensitive = isNew && !ReadOnly;
            txtTitle.Sensitive = !ReadOnly;
            txtDescription.Sensitive = !ReadOnly;
            txtPassword.Sensitive = !ReadOnly;

            // Only the caption labels are hidden for new items; the value labels are left visible.
            lblCreatedBy.Visible = !isNew;
            lblCreationDate.Visible = !isNew;
        }

        private bool ValidateData()
        {
            if (string.IsNullOrEmpty(txtTitle.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheTitleIsRequired);
                return false;
            }

            // The existence check applies only to new attachments. File.Exists returns false for
            // an empty path, so an empty file name also fails here.
            if (isNew && !File.Exists(txtFileName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheFilenameIsRequired);
                return false;
            }

            return true;
        }

        private void OnButBrowseClick(object sender, EventArgs e)
        {
            // The selection arrives in the callback, and the current file name is passed along
            // with the request. A null or empty selection leaves every field unchanged.
            UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, filenames =>
            {
                if (ArrayUtils.IsNullOrEmpty(filenames))
                {
                    return;
                }

                try
                {
                    // Only the first selected file is used. The title is filled only if it is
                    // empty, so a typed title is kept; for example, "/tmp/report.pdf" yields
                    // "report".
                    txtFileName.Text = filenames[0];

                    if (string.IsNullOrEmpty(txtTitle.Text))
                    {
                        txtTitle.Text = Path.GetFileNameWithoutExtension(filenames[0]);
                    }

                    // The size is read from disk. Any failure in this block is logged and reported
                    // through an error message rather than propagated.
                    lblFileSizeValue.Text = FormatManager.FormatByteToString(FileUtils.GetFileSize(filenames[0]));
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
                }
            }, txtFileName.Text);
        }

        /// <summary>
        /// Does nothing unless the current UI engine's data source requires sensitive properties to
        /// be resolved and the attachment's connection is found. The local connection variable
        /// shadows the field of the same name.
        /// </summary>
        private void ResolvePasswordForAttachment()
        {
            ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;

            if (!engine.DataSource.MustResolveSensitiveProperties) return;

            var connection = engine.FindConnection(attachmentItem.ConnectionID);

            if (connection is null) return;

            ActionManager.ResolvePasswords(connection, attachmentItem);
        }
    }
}
