/*
 * Runs a dialog for reporting an issue on one connection. The user picks recipients, writes a
 * message, and may flag the connection as broken. LoadView builds a header and a grid, and binds
 * the message text view and the flag checkbox through key-value coding to the exported Message and
 * FlagAsBroken properties. EditRecipients fills the recipient lists, which OnBeforeOKClick turns
 * into the Issue that callers read. SetControlStates runs after layout, on every message change
 * and after recipients are chosen. It uses flagAsBrokenRow, so the grid must be built before
 * Message is first set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using CoreGraphics;
using Foundation;
using AppKit;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using RemoteDesktopManager.Business.Shared.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Server.Models.Shared.Models.Setting;
using Daldevel.UIGrid;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionReportAnIssueViewController : Client.BaseViewController
    {
        /// <summary>
        /// Holds an empty Issue until OnBeforeOKClick succeeds and replaces it with the filled-in
        /// report.
        /// </summary>
        public Issue Issue { get; private set; } = new Issue();

        private bool flagAsBroken;
        private UICheckBoxCell flagAsBrokenCheckbox;
        private UIRow flagAsBrokenRow;

        /// <summary>
        /// Holds user IDs as strings, parsed to Guids only when OK is clicked.
        /// </summary>
        private readonly List<string> recipients = new List<string>();
        /// <summary>
        /// Holds every ID picked in the browser, users and roles alike, so the next browse opens
        /// with the same selection.
        /// </summary>
        private readonly List<string> selectedIds = new List<string>();
        /// <summary>
        /// Holds role IDs only on the BRAROVAN path; otherwise roles are expanded into recipients
        /// and this stays empty.
        /// </summary>
        private readonly List<string> userGroups = new List<string>();

        private string message;

        private UIWebLinkCell webLinkCell;

        public ConnectionReportAnIssueViewController(ConnectionEngine engine, Guid connectionID) : base(engine)
        {
            // Looks the connection up through EngineCurrencyManager.DataSourceEngine rather than
            // through the engine passed in.
            Connection = EngineCurrencyManager.DataSourceEngine.FindConnection(connectionID);
        }

        private Connection Connection { get; set; }

        /// <summary>
        /// Exported under the key "flagAsBroken" so the checkbox binding can reach it; the change
        /// notifications let a bound control see changes made in code.
        /// </summary>
        [Export("flagAsBroken")]
        bool FlagAsBroken
        {
            get
            {
                return flagAsBroken;
            }
            set
            {
                WillChangeValue("flagAsBroken");
                flagAsBroken = value;
                DidChangeValue("flagAsBroken");
            }
        }

        /// <summary>
        /// Exported for the text view binding; the setter also re-evaluates the OK button, so with
        /// continuous binding each keystroke can enable or disable it.
        /// </summary>
        [Export("message")]
        string Message
        {
            get
            {
                return message;
            }
            set
            {
                WillChangeValue("message");
                message = value;
                DidChangeValue("message");
                SetControlStates();
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            View.TranslatesAutoresizingMaskIntoConstraints = false;

            var headerView = new Client.HeaderView();
            headerView.TranslatesAutoresizingMaskIntoConstraints = false;
            headerView.Title = UIResources.gbReportAnIssue;
            headerView.Image = ImageResources.DashboardDebugLarge;

            headerView.EmbedUnder(View);

            var uiGrid = BuildUIGrid();
            uiGrid.EmbedUnder(View, headerView);

            // The minimum height of the grid sizes the window; for example, a grid needing 300
            // points gives a preferred size of 500 by 375.
            var minimumSize = uiGrid.GetMinimumSize(false, true);

            View.PreferredSize = new CGSize(500, minimumSize.Height + 75);

            // Runs here, after the grid exists, because SetControlStates dereferences
            // flagAsBrokenRow.
            SetControlStates();
        }

        /// <summary>
        /// Returning false keeps the dialog open; on success the Issue is rebuilt from the current
        /// field values.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            var engine = EngineCurrencyManager.DataSourceEngine;

            // Matches both a missing engine and a user without an ID; the dialog is then closed
            // with Abort and still returns false.
            if (engine?.Context.User.UserID == null)
            {
                UIManager.ShowErrorMessage(MsgResources.ConnectionHasBeenLostTryToReconnect);
                DialogHost?.Close(DialogResult.Abort);
                return false;
            }

            // Status is Maintenance only when the flag is checked, otherwise null. Guid.Parse
            // throws on any ID string that isn't a GUID.
            Issue = new Issue
            {
                ConnectionId = Connection.ID,
                VaultId = Connection.RepositoryID.ToGuid(),
                Message = Message,
                ReporterId = engine.Context.User.UserID.Value,
                Status = FlagAsBroken ? (ConnectionStatusBehavior?)ConnectionStatusBehavior.Maintenance : null,
                RecipientIds = recipients.ConvertAll(Guid.Parse).ToArray(),
                GroupRecipientIds = userGroups.ConvertAll(Guid.Parse).ToArray(),
            };

            return true;
        }

        /// <summary>
        /// Builds rows top to bottom: the name label, the read-only connection name, the "To" label
        /// and recipient link, the message label and text view, the user-and-date button, and the
        /// flag checkbox. It keeps the link cell, the checkbox and its row in fields for later
        /// updates.
        /// </summary>
        private UIGrid.UIGrid BuildUIGrid()
        {
            var uiGrid = new UIGrid.UIGrid(Class.Name);
            var uiBox = uiGrid.CreateBox();

            var uiLabelName = new UILabelCell(UIResources.lblName) { TopPadding = 3 };
            uiLabelName.NativeLabel.Alignment = NSTextAlignment.Left;
            uiBox.CreateCheckboxRow(uiLabelName);

            var uiTextFieldName = new UITextFieldCell(Connection?.Name)
            {
                NativeTextField = { Editable = false }
            };
            uiBox.CreateStandardRow(uiTextFieldName);

            var uiLabelRecipients = new UILabelCell(UIResources.lblTo) { TopPadding = 3 };
            uiLabelRecipients.NativeLabel.Alignment = NSTextAlignment.Left;
            uiBox.CreateCheckboxRow(uiLabelRecipients);

            webLinkCell = new UIWebLinkCell(UIResources.lblAddRecipients) { TopPadding = 8 };
            // Passes the handler with both a subscribe and an unsubscribe action rather than
            // attaching it directly.
            EventSubscriptionHandler.RegisterEventHandler(EditRecipients,
                eventHandler => webLinkCell.NativeWebLink.Click += eventHandler,
                eventHandler => webLinkCell.NativeWebLink.Click -= eventHandler);
            uiBox.CreateStandardRow(webLinkCell);

            var uiLabelMessage = new UILabelCell(UIResources.lblMessage) { TopPadding = 3 };
            uiLabelMessage.NativeLabel.Alignment = NSTextAlignment.Left;
            uiBox.CreateCheckboxRow(uiLabelMessage);

            var textViewCell = new UITextViewCell(150, true);
            // ContinuouslyUpdatesValue pushes each edit into Message at once instead of only when
            // editing ends.
            textViewCell.NativeTextView.Bind("value", this, "message", new BindingOptions() { ContinuouslyUpdatesValue = true });

            uiBox.CreateRow(textViewCell.GetMinimumRowHeight(), textViewCell);

            var includeUserAndDateButton = new UIButtonCell(UIResources.butIncludeUserAndDate);
            EventSubscriptionHandler.RegisterEventHandler(IncludeUserAndDate,
                eventHandler => includeUserAndDateButton.NativeButton.Activated += eventHandler,
                eventHandler => includeUserAndDateButton.NativeButton.Activated -= eventHandler);
            uiBox.CreateStandardRow(includeUserAndDateButton);

            flagAsBrokenCheckbox = new UICheckBoxCell(UIResources.lblFlagAsBroken);
            flagAsBrokenCheckbox.NativeButton.Bind("value", this, "flagAsBroken");
            flagAsBrokenRow = uiBox.CreateCheckboxRow(flagAsBrokenCheckbox);

            return uiGrid;
        }

        /// <summary>
        /// Opens the role browser preselected with the previous choice; on OK all three lists are
        /// rebuilt from scratch, so a new choice replaces the old one. Cancel leaves everything
        /// unchanged.
        /// </summary>
        private void EditRecipients(object sender, EventArgs e)
        {
            var dlg = new SecurityRoleBrowserViewController(Engine, selectedIds.ToArray(), false, UIResources.gbChooseRecipients, true, false);

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                recipients.Clear();
                userGroups.Clear();
                selectedIds.Clear();
                var names = string.Empty;
                foreach (var item in dlg.SelectedRoles)
                {
                    selectedIds.Add(item.ID);

                    // Outside BRAROVAN, roles are expanded here into their member users, with
                    // duplicates dropped, so only user IDs reach recipients.
                    if (!Engine.DataSource.IsBrarovan)
                    {
                        if (item.IsRole)
                        {
                            // Only assignments marked IsMember become recipients. For example,
                            // picking role R with members u1 and u2 plus user u2 gives recipients
                            // [u1, u2] and selectedIds [R, u2].
                            var assignments = Engine.DataSource.Security.GetRoleAssignments(item.ID.ToGuid());
                            foreach (var assignment in assignments)
                            {
                                if (assignment.IsMember && !recipients.Contains(assignment.UserId.ToString()))
                                {
                                    recipients.Add(assignment.UserId.ToString());
                                }
                            }
                        }
                        else if (!recipients.Contains(item.ID))
                        {
                            recipients.Add(item.ID);
                        }
                    }
                    else
                    {
                        // With BRAROVAN, roles go as group IDs and are not expanded; duplicates are
                        // not checked on this path.
                        var listToAdd = item.IsRole ? userGroups : recipients;
                        listToAdd.Add(item.ID);
                    }

                    // Builds link text such as "Ops; Alice; ", which keeps the trailing separator.
                    names += $"{item.Name}; ";
                }

                // With nothing selected, the link falls back to its "add recipients" prompt.
                webLinkCell.NativeWebLink.StringValue = string.IsNullOrEmpty(names) ? UIResources.lblAddRecipients : names;
                SetControlStates();

            }
        }

        /// <summary>
        /// Appends through the Message setter, so the text view updates through the binding and OK
        /// is re-checked. When Message is still null, the result starts with the two line breaks.
        /// </summary>
        private void IncludeUserAndDate(object sender, EventArgs e)
        {
            Message += Environment.NewLine + Environment.NewLine;
            // When UserEntity is null, the name part is empty and the line starts with " : ".
            Message += $"{Engine.DataSource.Context.User.UserEntity?.Display} : {DateTime.Now.ToString(FormatManager.GetTimeFormat(true))}";
        }

        /// <summary>
        /// Enables OK only with a non-empty message and at least one user or group; for example,
        /// the message "x" with userGroups ["g"] and no users enables it.
        /// </summary>
        private void SetControlStates()
        {
            // DialogHost is null until the controller is hosted, so the OK check is skipped then.
            if (DialogHost != null)
            {
                // OK
                DialogHost.OKButton.Enabled = !string.IsNullOrEmpty(Message) && (recipients.Count > 0
                                                                                  || userGroups.Count > 0);
            }

            // The flag row is shown only to users allowed to edit this connection; the checkbox is
            // disabled when the data source is read-only.
            flagAsBrokenRow.Visible = Engine.Security.EnableEdit(Connection);
            flagAsBrokenCheckbox.Enabled = !ConnectionManager.DataSource.IsReadOnly; 
        }
    }
}
