/*
 * Builds an issue report for one connection from a message, a set of chosen recipients and an
 * optional "mark as broken" flag. The constructor finds the connection by ID, resolves its data
 * source and takes that data source's engine. Recipients are picked through a security role
 * browser, and every change to the message or recipients re-evaluates whether OK is enabled. On
 * OK, the Issue property is replaced with the filled-in report, which the caller reads after an Ok
 * response.
 */
#nullable enable

using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using RemoteDesktopManager.Business.Shared.Models;
using System;
using System.Collections.Generic;

namespace Client.Windows
{
    public class ConnectionReportAnIssueWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Gtk.Builder.Object]
        private readonly Gtk.Entry txtName;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butAddRecipients;

        [Gtk.Builder.Object]
        private readonly Gtk.TextView txtMessage;

        [Gtk.Builder.Object]
        private readonly Gtk.CheckButton chkMarkAsBroken;

        [Gtk.Builder.Object]
        private readonly Gtk.Button butOk;
#pragma warning restore

        private readonly Connection connection;

        private readonly BaseConnectionDataSource dataSource;

        /// <summary>
        /// Holds the IDs of the current recipients; it is cleared and rebuilt on each confirmed
        /// browser run.
        /// </summary>
        private readonly System.Collections.Generic.List<Guid> recipients = new System.Collections.Generic.List<Guid>();

        public ConnectionReportAnIssueWindow(Guid connectionID)
            : this(connectionID, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Stays an empty Issue until OnOk succeeds.
        /// </summary>
        public Issue Issue { get; private set; } = new Issue();

        private ConnectionReportAnIssueWindow(Guid connectionID, Gtk.Builder builder)
            : base(builder.GetRawOwnedObject(nameof(ConnectionReportAnIssueWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);
            dataSource = DataSourceManager.FromConnection(connection);
            // Later user and date lookups use the engine of the connection's own data source.
            Engine = dataSource.Engine;

            // Falls back to an empty name when no connection was found.
            txtName.Text = connection?.Name ?? string.Empty;

            SetControlStates();
        }

        private void SetControlStates()
        {
            // OK needs both a non-empty message and at least one recipient.
            butOk.Sensitive = !string.IsNullOrEmpty(txtMessage.Buffer.Text) && recipients.Count > 0;
            // The broken-status checkbox appears only when the current user may edit this
            // connection, as read from the Result of CanEdit.
            chkMarkAsBroken.Visible = dataSource.Engine.Security.CanEdit(connection).Result;
        }

        private void OnAddRecipients(object sender, EventArgs args)
        {
            var win = new SecurityRoleBrowserWindow(dataSource.Engine, null)
            {
                HideUserGroups = true,
                Header = Daldevel.RemoteDesktopManager.Properties.UIResources.gbChooseRecipients
            };

            // For hub data sources, the browser is switched to hub issue-reporting roles before it
            // runs.
            if (DataSourceManager.IsHub)
            {
                win.IsHubReportAnIssue = true;
                win.LoadHubRoles(null, null);
            }

            try
            {
                // If the browser is cancelled, the previous recipients and label are kept
                // unchanged.
                if (win.Run() != (int)Gtk.ResponseType.Ok)
                {
                    return;
                }
                recipients.Clear();

                if (win.Selection.IsEmpty())
                {
                    butAddRecipients.Label = Daldevel.RemoteDesktopManager.Properties.UIResources.lblAddRecipients;
                }
                else
                {
                    // The label is built by concatenation; for example, selections named A and B
                    // give "A; B; ".
                    butAddRecipients.Label = string.Empty;
                    foreach (var selection in win.Selection)
                    {
                        recipients.Add(selection.ID);
                        butAddRecipients.Label += selection.Name + "; ";
                    }
                }

                SetControlStates();
            }
            finally
            {
                // The browser window is disposed on every path, including the early return.
                win.Dispose();
            }
        }

        private void OnIncludeUserAndDate(object sender, EventArgs args)
        {
            // Two line breaks separate the existing text from the appended "display : time" line.
            txtMessage.Buffer.Text += Environment.NewLine + Environment.NewLine;
            txtMessage.Buffer.Text += Engine.Context.User.UserEntity?.Display + " : " + DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
        }

        private void OnOk(object? sender, EventArgs args)
        {
            // The same condition used to enable OK is checked again here before anything is built.
            if (string.IsNullOrEmpty(txtMessage.Buffer.Text) || recipients.Count <= 0)
            {
                return;
            }

            // With no engine or no user ID, the report cannot name a reporter, so the dialog
            // answers Cancel and Issue keeps its previous value.
            if (Engine?.Context.User.UserID == null)
            {
                UIManager.ShowErrorMessage(Daldevel.RemoteDesktopManager.Properties.MsgResources.ConnectionHasBeenLostTryToReconnect);
                Respond(Gtk.ResponseType.Cancel);
                return;
            }

            Issue = new Issue
            {
                ConnectionId = connection.ID,
                VaultId = connection.RepositoryID.ToGuid(),
                Message = txtMessage.Buffer.Text,
                ReporterId = Engine.Context.User.UserID.Value,
                Status = chkMarkAsBroken.Active ? Daldevel.RemoteDesktopManager.ConnectionStatusBehavior.Down : null,
                RecipientIds = recipients.ToArray()
            };

            Respond(Gtk.ResponseType.Ok);
        }

        private void OnMessageChange(object sender, EventArgs args)
        {
            SetControlStates();
        }
    }
}
