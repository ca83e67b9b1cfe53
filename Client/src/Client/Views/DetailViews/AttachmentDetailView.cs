/*
 * Shows one attachment in a GTK frame built from a builder UI definition, whose widgets are bound
 * to the attributed fields by Autoconnect. LoadDataInControls fills the widgets from an
 * AttachmentItem and first resolves its password when the data source needs it.
 * SaveDataFromControls writes back only the title, description and password; the chosen file path
 * is read through FileName instead. The IsNew and ReadOnly setters both call SetControlStates,
 * which decides which widgets can be edited and which creation labels show. The browse handler
 * fills the file name, a default title and the file size from the picked file.
 */
using Client.Managers;
using Client.Views.Controls;
using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Plugin;
using Daldevel.RemoteDesktopManager.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Client.Helpers;
using System.Collections.Immutable;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;
using System.IO;

namespace Client.Views.DetailViews
{
    public class AttachmentDetailView : Frame
    {
        [Builder.ObjectAttribute] private readonly Entry txtFileName;

        [Builder.ObjectAttribute] private readonly Button butBrowse;

        [Builder.ObjectAttribute] private readonly Entry txtTitle;

        [Builder.ObjectAttribute] private readonly Label lblCreatedBy;

        [Builder.ObjectAttribute] private readonly Label lblCreatedByValue;

        [Builder.ObjectAttribute] private readonly Label lblCreationDate;

        [Builder.ObjectAttribute] private readonly Label lblCreationDateTimeValue;
        
        [Builder.ObjectAttribute] private readonly Label lblFileSizeValue;

        [Builder.ObjectAttribute] private readonly Label lblModifiedByValue;

        [Builder.ObjectAttribute] private readonly Label lblModifiedDateValue;

        [Builder.ObjectAttribute] private readonly TextView txtDescription;

        private readonly Connection connection;

        private PasswordEntry txtPassword;

        private bool isNew;
        
        private bool readOnly;
        
        private AttachmentItem attachmentItem;

        /// <summary>
        /// Returns the entry's current text, which is either what LoadDataInControls set or the
        /// path picked in the browse panel.
        /// </summary>
        public string FileName => this.txtFileName.Text;

        public bool IsNew
        {
            get => this.isNew;
            set
            {
                this.isNew = value;
                this.SetControlStates();
            }
        }

        public bool ReadOnly
        {
            get => this.readOnly;
            set
            {
                this.readOnly = value;
                SetControlStates();
            }
        }

        public AttachmentDetailView(Connection connection) : this(connection, BuilderHelper.CreateBuilder()) {}

        /// <summary>
        /// The root widget is looked up by the class name, so the builder definition must hold an
        /// object with that id. Autoconnect runs before Translate so the attributed fields are
        /// already filled when their text is translated.
        /// </summary>
        private AttachmentDetailView(Connection connection, Builder builder) : base(builder.GetRawOwnedObject(nameof(AttachmentDetailView)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.connection = connection;

            // The password entry and its reveal button are not attributed fields, so they are
            // taken from the builder by id and wrapped together in a PasswordEntry.
            var passwordEntry = builder.GetRawOwnedObject("txtPassword");
            this.txtPassword = new PasswordEntry(passwordEntry, new PasswordVisibilityButton(builder.GetRawOwnedObject("butReveal")));
        }

        public void LoadDataInControls(AttachmentItem attachmentItem)
        {
            // A null item clears every widget and reapplies the control states, but it leaves the
            // attachmentItem field holding the previous item.
            if (attachmentItem is null)
            {
                this.txtFileName.Text = string.Empty;
                this.txtDescription.Buffer.Text = string.Empty;
                this.txtTitle.Text = string.Empty;
                this.txtPassword.Password = string.Empty;
                this.lblCreatedByValue.Text = string.Empty;
                this.lblCreationDateTimeValue.Text = string.Empty;
                this.lblFileSizeValue.Text = string.Empty;
                this.lblModifiedByValue.Text = string.Empty;
                this.lblModifiedByValue.TooltipText = string.Empty;
                this.lblModifiedDateValue.Text = string.Empty;

                this.SetControlStates();
                return;
            }

            this.attachmentItem = attachmentItem;
            // Runs before the Password property is read below, so the entry shows the resolved
            // password rather than the stored value.
            ResolvePasswordForAttachment();
            
            this.txtTitle.Text = attachmentItem.Title;
            this.txtDescription.Buffer.Text = attachmentItem.Description;
            this.txtFileName.Text = attachmentItem.Filename;
            this.txtPassword.Password = attachmentItem.Password;

            // Creator and creation date are shown together or not at all, keyed on CreatedBy
            // alone; the date is the configured date format, then a space, then the short time.
            if (string.IsNullOrEmpty(attachmentItem.CreatedBy))
            {
                this.lblCreatedByValue.Text = string.Empty;
                this.lblCreationDateTimeValue.Text = string.Empty;
            }
            else
            {
                this.lblCreatedByValue.Text = attachmentItem.CreatedBy;
                this.lblCreationDateTimeValue.Text = attachmentItem.LocalCreationDate.ToString(FormatManager.GetDateFormat()) + " " + attachmentItem.LocalCreationDate.ToShortTimeString();
            }

            if (string.IsNullOrEmpty(attachmentItem.ModifiedUsername))
            {
                this.lblModifiedByValue.Text = string.Empty;
                this.lblModifiedByValue.TooltipText = string.Empty;
                this.lblModifiedDateValue.Text = string.Empty;
            }
            else
            {
                this.lblModifiedByValue.Text = attachmentItem.ModifiedUsername;
                // The tooltip holds the logged-in user name, while the label shows the modified
                // user name.
                this.lblModifiedByValue.TooltipText = attachmentItem.ModifiedLoggedUsername;
                this.lblModifiedDateValue.Text = attachmentItem.LocalModifiedDate.ToString(FormatManager.GetDateFormat()) + " " + attachmentItem.LocalModifiedDate.ToShortTimeString();
            }

            // A size of zero or less leaves the label blank rather than showing zero bytes.
            if (attachmentItem.Size > 0)
            {
                this.lblFileSizeValue.Text = FormatManager.FormatByteToString(attachmentItem.Size);
            }
            else
            {
                this.lblFileSizeValue.Text = string.Empty;
            }
        }

        public void SaveDataFromControls(AttachmentItem attachmentItem)
        {
            // Does nothing on a null item; the file name is never written back here.
            if (attachmentItem is null) { return; }

            attachmentItem.Title = this.txtTitle.Text;
            attachmentItem.Description = this.txtDescription.Buffer.Text;
            attachmentItem.Password = this.txtPassword.Password;
        }

        private void SetControlStates()
        {
            // The file can only be chosen for a new attachment that is also editable, so an
            // existing attachment keeps its file even when not read-only.
            this.txtFileName.Sensitive = this.isNew && !this.ReadOnly;
            this.butBrowse.Sensitive = this.isNew && !this.ReadOnly;
            this.txtTitle.Sensitive = !this.ReadOnly;
            this.txtDescription.Sensitive = !this.ReadOnly;
            this.txtPassword.Sensitive = !this.ReadOnly;

            // Only the caption labels are hidden for a new item.
            this.lblCreatedBy.Visible = !isNew;
            this.lblCreationDate.Visible = !isNew;
        }

        private bool ValidateData()
        {
            if (string.IsNullOrEmpty(this.txtTitle.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheTitleIsRequired);
                return false;
            }

            // A new attachment needs a path that exists on disk; for an existing one the file name
            // is not checked.
            if (isNew && !File.Exists(txtFileName.Text))
            {
                UIManager.ShowErrorMessage(MsgResources.TheFilenameIsRequired);
                return false;
            }

            return true;
        }

        private void OnButBrowseClick(object sender, System.EventArgs e)
        {
            // The current file name is passed as the panel's starting value; the callback runs
            // only after a choice is made.
            UIManager.ShowOpenPanel(FilterConsts.ALL_FILES_FILTER, false, filenames =>
            {
                // A cancelled or empty selection leaves every field as it was.
                if (Daldevel.Utils.ArrayUtils.IsNullOrEmpty(filenames)) { return; }
                try
                {
                    this.txtFileName.Text = filenames[0];

                    // A title already typed is kept; otherwise it becomes the file name without
                    // extension, so a picked report.pdf gives the title report.
                    if (string.IsNullOrEmpty(this.txtTitle.Text))
                    {
                        this.txtTitle.Text = System.IO.Path.GetFileNameWithoutExtension(filenames[0]);
                    }

                    // Reading the size can throw, for example if the file cannot be accessed; the
                    // error is logged and a generic message is shown instead.
                    this.lblFileSizeValue.Text = FormatManager.FormatByteToString(FileUtils.GetFileSize(filenames[0]));
                }
                catch (System.Exception ex)
                {
                    LogManager.LogSilentError(ex, true);
                    UIManager.ShowErrorMessage(MsgResources.AnUnexpectedErrorHasOccuredPleaseCheckTheApplicationLogForMoreInformation);
                }
            }, txtFileName.Text);
        }

        private void ResolvePasswordForAttachment()
        {
            // Uses the current UI engine and looks up the attachment's own ConnectionID, not the
            // connection passed to the constructor.
            var engine = EngineCurrencyManager.CurrentUIEngine;

            // When the data source does not ask for sensitive properties to be resolved, the
            // item's password is shown as stored.
            if (!engine.DataSource.MustResolveSensitiveProperties) { return; }

            var connection = engine.FindConnection(this.attachmentItem.ConnectionID);

            // With no matching connection the password is left unresolved and no error is shown.
            if (connection is null) { return; }
            
            ActionManager.ResolvePasswords(engine, connection, this.attachmentItem);
        }
    }
}
