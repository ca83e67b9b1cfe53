/*
 * Displays a stored connection log entry in a modal form, filling every field in the constructor
 * and adding no behaviour after that. Null strings become empty text, nullable dates go through
 * ToText, and a null IsEmbedded leaves the check box cleared. The message type is shown by name
 * only when it is a defined ConnectionLogMessage value.
 */
using System;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using GLib;
using Gtk;

using Object = GLib.Object;

namespace Client.Windows
{
    public class ConnectionLogEntryWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtConnection;
        [Builder.Object] private readonly Entry txtConnectionType;
        [Builder.Object] private readonly Entry txtGroup;
        [Builder.Object] private readonly Entry txtMessage;
        [Builder.Object] private readonly Entry txtStart;
        [Builder.Object] private readonly Entry txtEnd;
        [Builder.Object] private readonly TextView txtNotes;
        [Builder.Object] private readonly Entry txtUsername;
        [Builder.Object] private readonly CheckButton chkOpenEmbeddedTabbed;
        [Builder.Object] private readonly Entry txtDatabaseUser;
        [Builder.Object] private readonly Entry txtMachineName;
        [Builder.Object] private readonly Entry txtMessageType;
        [Builder.Object] private readonly Entry txtApplication;
        [Builder.Object] private readonly Entry txtHost;
        [Builder.Object] private readonly Entry txtVersion;
        [Builder.Object] private readonly Entry txtClosedBy;
        [Builder.Object] private readonly Entry txtCloseTime;
        [Builder.Object] private readonly TextView txtOnOpenComment;
        [Builder.Object] private readonly TextView txtOnCloseComment;

        public ConnectionLogEntryWindow(ConnectionLogEntity logEntity)
            : this(logEntity, BuilderHelper.CreateBuilder())
        {
        }

        private ConnectionLogEntryWindow(ConnectionLogEntity logEntity, Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ConnectionLogEntryWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            txtConnection.Text = logEntity.ConnectionName ?? string.Empty;
            txtConnectionType.Text = logEntity.ConnectionTypeName ?? string.Empty;
            txtGroup.Text = logEntity.GroupName ?? string.Empty;
            txtMessage.Text = logEntity.Message ?? string.Empty;
            txtStart.Text = logEntity.StartDateTime.ToText();
            txtEnd.Text = logEntity.EndDateTime.ToText();
            // The entity's Comment fills the notes view. Its Prompt and ClosePrompt fill the open
            // and close comment views further down.
            txtNotes.Buffer.Text = logEntity.Comment ?? string.Empty;
            txtUsername.Text = logEntity.Username ?? string.Empty;
            chkOpenEmbeddedTabbed.Active = logEntity.IsEmbedded ?? false;
            // LoggedUserName is what fills the database user field, while Username fills the
            // username field.
            txtDatabaseUser.Text = logEntity.LoggedUserName ?? string.Empty;
            txtMachineName.Text = logEntity.MachineName ?? string.Empty;
            // A null MessageType shows empty text. An integer that is not defined in
            // ConnectionLogMessage also shows empty text, instead of the bare number that casting
            // and calling ToString would produce.
            txtMessageType.Text = logEntity.MessageType != null && Enum.IsDefined(typeof(ConnectionLogMessage), logEntity.MessageType) ? ((ConnectionLogMessage)logEntity.MessageType).ToString() : string.Empty;
            txtApplication.Text = logEntity.Application ?? string.Empty;
            txtHost.Text = logEntity.HostName ?? string.Empty;
            txtVersion.Text = logEntity.Version ?? string.Empty;
            // These two fields come from the entry's manual-close data: who closed it and when.
            txtClosedBy.Text = logEntity.ManualClosedBy ?? string.Empty;
            txtCloseTime.Text = logEntity.ManualEndDateTime.ToText();
            txtOnOpenComment.Buffer.Text = logEntity.Prompt ?? string.Empty;
            txtOnCloseComment.Buffer.Text = logEntity.ClosePrompt ?? string.Empty;
        }
    }
}
