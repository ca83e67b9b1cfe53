/*
 * Collects a message and a set of recipients for one connection, and builds an Issue from them
 * when the user confirms. The constructor finds the connection by ID and shows its name.
 * OnAddRecipients refills the user and group lists from a security role browser. SetControlStates
 * runs after construction, after each message edit and after each pick, so OK stays enabled only
 * while there is a message and at least one recipient or group. OnOk copies the window state into
 * Issue and ends the modal run with Ok.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Shared.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;

namespace Client.Windows
{
    public class ConnectionReportAnIssueWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Entry txtName;
        [Builder.Object] private readonly Button butAddRecipients;
        [Builder.Object] private readonly TextView txtMessage;
        [Builder.Object] private readonly CheckButton chkMarkAsBroken;
        [Builder.Object] private readonly Button butOk;
        private readonly Daldevel.RemoteDesktopManager.Business.Connection connection;
        /// <summary>
        /// Starts as an empty Issue and is replaced only in OnOk, so a caller that reads it after
        /// Cancel gets that default instance.
        /// </summary>
        public Issue Issue { get; private set; } = new();

        public ConnectionReportAnIssueWindow(Guid connectionID) : this(connectionID, BuilderHelper.CreateBuilder()) { }

        /// <summary>
        /// recipients holds user IDs and userGroups holds role IDs; OnAddRecipients clears and
        /// refills both on each confirmed pick.
        /// </summary>
        private readonly List<Guid> recipients = new();
        private readonly List<Guid> userGroups = new();
        private ConnectionReportAnIssueWindow(Guid connectionID, Builder builder) : base(builder.GetRawOwnedObject(nameof(ConnectionReportAnIssueWindow)))
        {
            builder.Autoconnect(this);
            this.Translate();
            // When no connection matches the ID, connection is null and the name box is left
            // empty.
            connection = Engine.FindConnection(connectionID);
            txtName.Text = connection?.Name ?? string.Empty;
            SetControlStates();
        }

        private void SetControlStates()
        {
            // Example: message "x", no users and one group gives 0 + 1 > 0, so OK is enabled; an
            // empty message disables it whatever the counts are.
            butOk.Sensitive = !string.IsNullOrEmpty(txtMessage.Buffer.Text) && recipients.Count + userGroups.Count > 0;
            // Reads .Result synchronously; the broken checkbox is shown only when the current user
            // can edit this connection.
            chkMarkAsBroken.Visible = Engine.Security.CanEdit(connection).Result;
        }

        private void OnAddRecipients(object sender, EventArgs args)
        {
            var securityRoleBrowserWindow = new SecurityRoleBrowserWindow(Engine, true)
            {
                Header = UIResources.gbChooseRecipients
            };

            // In hub mode the browser is switched to hub roles and loads them before Run shows it.
            if (DataSourceManager.IsHub)
            {
                securityRoleBrowserWindow.IsHubReportAnIssue = true;
                securityRoleBrowserWindow.LoadHubRoles();
            }

            try
            {
                // Any outcome of Run, including Cancel, an early return or an exception, still
                // reaches the finally block that disposes the browser.
                if ((ResponseType)securityRoleBrowserWindow.Run() != ResponseType.Ok) return;
                // Each confirmed pick rebuilds the user and group lists from scratch. Cancelling the browser
                // keeps the previous lists and label.
                recipients.Clear();
                userGroups.Clear();

                // With an empty selection, the default label is restored and both lists stay
                // empty, so SetControlStates disables OK.
                if (securityRoleBrowserWindow.Selection.IsEmpty())
                {
                    butAddRecipients.Label = UIResources.lblAddRecipients;
                    SetControlStates();
                    return;
                }

                // The label is rebuilt from the picked names, for example picks A and B give "A;
                // B; ".
                butAddRecipients.Label = string.Empty;

                foreach (var userOrRole in securityRoleBrowserWindow.Selection)
                {
                    // Without BRAROVAN, a role is expanded to its member users, skipping duplicates,
                    // so only the user list is filled. With BRAROVAN, roles go to the group list
                    // unexpanded.
                    if (!Engine.DataSource.IsBrarovan)
                    {
                        if (userOrRole.IsRole)
                        {
                            var assignements = Engine.DataSource.Security.GetRoleAssignments(userOrRole.ID, null);

                            foreach (var assignment in assignements)
                            {
                                // Only assignments flagged IsMember add their user; Contains keeps
                                // a user who is in two picked roles from being added twice.
                                if (assignment.IsMember && !recipients.Contains(assignment.UserId))
                                    recipients.Add(assignment.UserId);
                            }
                        }
                        else if (!recipients.Contains(userOrRole.ID))
                            recipients.Add(userOrRole.ID);
                    }
                    else
                    {
                        (userOrRole.IsRole ? userGroups : recipients).Add(userOrRole.ID);
                    }

                    butAddRecipients.Label += userOrRole.Name + "; ";
                }
            }
            finally { securityRoleBrowserWindow.Dispose(); }

            SetControlStates();
        }

        private void OnIncludeUserAndDate(object sender, EventArgs args)
        {
            // Adds a blank line, then the current user's display name and the current time; a null
            // UserEntity leaves only " : " and the time.
            txtMessage.Buffer.Text += Environment.NewLine + Environment.NewLine + Engine.Context.User.UserEntity?.Display + " : " +
                                      DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Repeats the SetControlStates rule, so OK does nothing unless there is a message and
            // at least one recipient or group.
            if (string.IsNullOrEmpty(txtMessage.Buffer.Text) || recipients.Count + userGroups.Count <= 0) return;

            // A null Engine or a null user ID both count as a lost connection; the dialog shows an
            // error and closes with Cancel.
            if (Engine?.Context.User.UserID == null)
            {
                UIManager.ShowErrorMessage(MsgResources.ConnectionHasBeenLostTryToReconnect);
                Respond(ResponseType.Cancel);
                return;
            }

            // Status is Broken only when the checkbox is checked, otherwise null. Both ID lists
            // are copied to arrays.
            Issue = new Issue
            {
                ConnectionId = connection.ID,
                VaultId = connection.RepositoryID.ToGuid(),
                Message = txtMessage.Buffer.Text,
                ReporterId = Engine.Context.User.UserID.Value,
                Status = chkMarkAsBroken.Active ? ConnectionStatusBehavior.Broken : null,
                RecipientIds = recipients.ToArray(),
                GroupRecipientIds = userGroups.ToArray()
            };
            // Ending the modal run with Ok tells the caller that Issue now holds the new report.
            Respond(ResponseType.Ok);
        }

        private void OnMessageChange(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
