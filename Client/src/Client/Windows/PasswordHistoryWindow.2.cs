/*
 * Shows a connection's password history in a GTK modal dialog and lets the user reveal, copy,
 * revert or re-date single entries, or clear the history. The constructor connects the builder
 * widgets and removes the action columns the user's rights don't allow. It then calls LoadData,
 * which reads the history from the data source's remote password history or from the connection's
 * MetaInformation and passes it to FillStore. For password-list entries, SetPasswordListItemId
 * asks the user once to pick an item and keeps its id in itemID, which later loads, clears and
 * copies filter on. Edits are saved through a refreshed connection, and the store is then reloaded
 * from the connection found again by its ID.
 */
using Client.Extensions;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Windows
{
    public class PasswordHistoryWindow : BaseModalDialog
    {
        /// <summary>
        /// Indexes into storePasswordHistory, in the order FillStore passes values to AppendValues.
        /// COLUMN_VALUE holds the PasswordHistory object itself. COLUMN_PASSWORD_REVEALED holds the
        /// flag that the reveal icon and its tooltip read.
        /// </summary>
        private const int COLUMN_USERNAME = 0;
        private const int COLUMN_MODIFIED_DATE_TIME = 1;
        private const int COLUMN_MODIFIED_BY = 2;
        private const int COLUMN_PASSWORD = 3;
        private const int COLUMN_AGE = 4;
        private const int COLUMN_PASSWORD_REVEALED = 5;
        private const int COLUMN_VALUE = 6;
        /// <summary>
        /// Written into the password column whenever a row is not revealed, so the real value is
        /// only placed in the store on reveal.
        /// </summary>
        private const string HIDDEN_PASSWORD = "••••••••";

        /// <summary>
        /// These fields start as null and are filled by builder.Autoconnect in the constructor, so
        /// nothing may use them before that call.
        /// </summary>
        [UI] private Button butClearHistory = null;
        [UI] private Button butCopyUsername = null;
        [UI] private Button butOk = null;
        [UI] private ListStore storePasswordHistory = null;
		[UI] private TreeView tvPasswordHistory = null;
		/// <summary>
		/// The four action columns below are set to null in the constructor when removed.
		/// OnRowActivated and OnQueryTooltip compare against these fields, so a removed column
		/// never matches.
		/// </summary>
		[UI] private TreeViewColumn colCopyPassword = null;
		[UI] private TreeViewColumn colRevealPassword = null;
		[UI] private TreeViewColumn colRevertPassword = null;
		[UI] private TreeViewColumn colPasswordAge = null;

        private readonly BaseConnectionDataSource dataSource;
        /// <summary>
        /// Created on the first password-age click and reused after that.
        /// </summary>
        private DateTimeSelectorPopover selectorPopover;
        /// <summary>
        /// The row the popover was last opened for. The popover's Closed handler is attached only
        /// once, so it reads this field instead of capturing a row.
        /// </summary>
        private PasswordHistory selectedAgeHistory;
        private Connection connection;
        private OpenSessionComment prompt;
        /// <summary>
        /// Id of the chosen password-list item. It stays null until SetPasswordListItemId sets it,
        /// and once it is set the user is not asked again.
        /// </summary>
        private string itemID;

        /// <summary>
        /// Recomputed on each read. Tunnel connections take the root connection's edit right, and
        /// other connections block on the engine's security check through .Result.
        /// </summary>
        private bool CanEdit
        {
            get
            {
                if (this.connection.ConnectionType == ConnectionType.Tunnel)
                {
                    return RootConnectionManager.CanEditRoot;
                }

                return Engine.Security.CanEdit(this.connection).Result;
            }
        }

        /// <summary>
        /// Creates the builder here so the private constructor can both pass its root widget to the
        /// base dialog and autoconnect fields from the same builder.
        /// </summary>
        public PasswordHistoryWindow(Connection connection, OpenSessionComment prompt, bool inProperties) : this(connection, prompt, inProperties, BuilderHelper.CreateBuilder())
        {
        }

        private PasswordHistoryWindow(Connection connection, OpenSessionComment prompt, bool inProperties, Builder builder) : base(BuilderHelper.GetRootWidget(builder))
        {
            builder.Autoconnect(this);

            BuilderHelper.Translate(this);

            this.connection = connection;
            this.prompt = prompt;

            this.dataSource = DataSourceManager.FromConnection(this.connection);
            // Engine must be set before CanEdit is read below, because CanEdit and the
            // view-password check both go through Engine.Security.
            this.Engine = this.dataSource.Engine;

			// Counted before any removal, so the check after the removals can tell how many action
			// columns were taken away.
			var columnCount = tvPasswordHistory.NColumns;

			// The revert column needs edit rights and is also dropped when the dialog is opened
			// from the properties view.
			if (CanEdit && !inProperties)
				((colRevertPassword.Cells[0]) as CellRendererPixbuf).Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.Revert);
			else
			{
				tvPasswordHistory.RemoveColumn(colRevertPassword);
				colRevertPassword = null;
			}

			// Reveal and copy are kept or dropped together. The reveal icon is chosen per row by
			// RevealPasswordTreeCellDataFunc, while the copy icon is the same on every row.
			if (Engine.Security.CanViewPassword(this.connection, false))
			{
				colRevealPassword.SetCellDataFunc(colRevealPassword.Cells[0], RevealPasswordTreeCellDataFunc);
				((colCopyPassword.Cells[0]) as CellRendererPixbuf).Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.CopyPassword);
			}
			else
			{
				tvPasswordHistory.RemoveColumn(colRevealPassword);
				colRevealPassword = null;

				tvPasswordHistory.RemoveColumn(colCopyPassword);
				colCopyPassword = null;
			}

			// The age column needs both edit rights and a data source that supports password age.
			if (CanEdit && dataSource.PasswordHistory.IsPasswordAgeSupported)
				((colPasswordAge.Cells[0]) as CellRendererPixbuf).Pixbuf = ImageResources.GetSvgSmallImage(SvgNames.PasswordAge);
			else
			{
				tvPasswordHistory.RemoveColumn(colPasswordAge);
				colPasswordAge = null;
			}

			// If all four action columns were removed, NColumns has dropped by four. No cell is
			// then left to show a tooltip for, so the handler is detached. For example, if
			// NColumns is 5 after removing all four from 9, then 5 + 4 <= 9 and the handler is
			// detached.
			if (tvPasswordHistory.NColumns + 4 <= columnCount)
			{
				tvPasswordHistory.QueryTooltip -= OnQueryTooltip;
			}

			// All three conditions must hold. The last one reads ConnectionManager.DataSource
			// rather than this.dataSource.
			this.butClearHistory.Visible = this.Engine.IsAdminOrVaultOwner
                                           && RootConnectionManager.RootConnection.Root.AllowClearPasswordHistory
                                           && ConnectionManager.DataSource.PasswordHistory.AllowClearHistory;

            this.LoadData(this.connection);
        }

        private void AddAuditEntry(string value)
        {
            // Records the change as a connection-viewed log entry with the given message text, the
            // session prompt and the PasswordHistoryUpdated kind.
            LogManager.LogConnectionViewed(this.connection, value, this.prompt, ConnectionLogMessage.PasswordHistoryUpdated);
        }

        /// <summary>
        /// Appends one row per history in the order given and does not clear the store first, so
        /// callers clear it. The password is resolved only for entries already marked as revealed.
        /// The age column shows PasswordAgo and falls back to the formatted age date when
        /// PasswordAgo is null or empty.
        /// </summary>
        private void FillStore(IEnumerable<PasswordHistory> histories)
        {
            foreach (PasswordHistory history in histories)
            {
                this.storePasswordHistory.AppendValues(
                    history.LoggedModifiedBy,
                    history.ModifiedDateTimeString,
                    history.ModifiedBy,
                    history.IsRevealed ? ActionManager.ResolvePasswordHistory(this.connection, history) : HIDDEN_PASSWORD,
                    string.IsNullOrEmpty(history.PasswordAgo) ? history.PasswordAgeDateTimeString : history.PasswordAgo,
                    history.IsRevealed,
                    history);
            }
        }

        /// <summary>
        /// Administrators and vault owners see every list item. Other users see items with no roles
        /// or with a role they hold. The visible items go to SetPasswordListItemId, which prompts
        /// only if no item is chosen yet. The returned Where is lazy, so itemID is read when
        /// FillStore enumerates it.
        /// </summary>
        private IEnumerable<PasswordHistory> GetPasswordListHistory()
        {
            List<PasswordListItem> passwordListItems = new List<PasswordListItem>();

            PasswordHistory[] histories = this.connection.MetaInformation.PasswordHistory;

            if (this.connection.Credentials.PasswordList != null)
            {
                if (this.Engine.IsAdminOrVaultOwner)
                {
                    passwordListItems.AddRange(this.connection.Credentials.PasswordList);
                }
                else
                {
                    passwordListItems.AddRange(this.connection.Credentials.PasswordList.Where(
                        x => x.Roles == null || x.Roles.Length == 0 || this.Engine.Context.Role.UserHasRole(x.Roles, this.Engine.Context.UserInfoID, this.Engine.Context.User.CurrentLoggedUserName)));
                }
            }

            SetPasswordListItemId(passwordListItems);

            return histories.Where(x => x.ItemID == this.itemID);
        }

        /// <summary>
        /// A null connection returns before the store is cleared, so the existing rows stay.
        /// </summary>
        private void LoadData(Connection connection)
        {
            if (connection == null)
            {
                return;
            }

            this.storePasswordHistory.Clear();

            IEnumerable<PasswordHistory> histories;

            if (this.dataSource.PasswordHistory.IsRemote)
            {
                // Only when both the connection type and the credential type are PasswordList is
                // the history limited to one chosen list item.
                if (connection.ConnectionType == ConnectionType.PasswordList && connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    // Same visibility rule as GetPasswordListHistory, with the administrator check
                    // folded into the predicate.
                    SetPasswordListItemId(connection.Credentials.PasswordList.Where(
                        x => this.Engine.IsAdminOrVaultOwner || x.Roles == null || x.Roles.Length == 0 || this.Engine.Context.Role.UserHasRole(x.Roles, this.Engine.Context.UserInfoID, this.Engine.Context.User.CurrentLoggedUserName)).ToList());
                    histories = this.dataSource.PasswordHistory.GetForPasswordList(connection, this.itemID);
                }
                else
                {
                    histories = this.dataSource.PasswordHistory.Get(connection);
                }
            }
            else
            {
                // The store was already cleared above, so returning here leaves the list empty.
                if (connection.MetaInformation == null)
                {
                    return;
                }

                ConnectionManager.DataSource.ResolvePasswords(connection);

                histories = connection.MetaInformation.PasswordHistory;

                // Local password-list history replaces the full history read just above with only
                // the rows for the chosen item.
                if (connection.ConnectionType == ConnectionType.PasswordList && connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    histories = GetPasswordListHistory();
                }
            }

            FillStore(histories);
        }

        /// <summary>
        /// The confirmation text depends on whether the data source links password history with
        /// entry history. Declining leaves everything unchanged.
        /// </summary>
        private void OnClearHistory(object sender, EventArgs args)
        {
            if (!UIManager.ShowConfirmationMessage(this.dataSource.PasswordHistory.ArePasswordAndEntryHistoriesLinked ? MsgResources.ClearEntryHistory : MsgResources.ClearPasswordHistory))
            {
                return;
            }

            // This checks only the credential type. For password-list credentials it removes only
            // the rows of the chosen item and keeps those of other items.
            if (this.connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
            {
                this.connection.MetaInformation.PasswordHistory = this.connection.MetaInformation.PasswordHistory.Where(x => x.ItemID != this.itemID).ToArray();
            }
            else
            {
                this.connection.ClearPasswordHistory();
            }

			// Remote sources are told to clear and the store is refilled from them. Local sources
			// save the connection, log the clear and refill from MetaInformation.
			if (this.dataSource.PasswordHistory.IsRemote)
			{
				this.dataSource.PasswordHistory.ClearPasswordHistory(this.connection);

				this.storePasswordHistory.Clear();
				this.FillStore(this.connection.ConnectionType == ConnectionType.PasswordList && this.connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList
					? this.dataSource.PasswordHistory.GetForPasswordList(this.connection, this.itemID)
					: this.dataSource.PasswordHistory.Get(this.connection));
			}
			else
			{
				ConnectionManager.SaveConnection(this.dataSource, this.connection);
				LogManager.LogConnectionPasswordHistoryCleared(this.connection, this.Engine);

				this.storePasswordHistory.Clear();

				IEnumerable<PasswordHistory> histories;

				if (this.connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
				{
					histories = GetPasswordListHistory();
				}
				else
				{
					histories = this.connection.MetaInformation.PasswordHistory;
				}

				FillStore(histories);
			}
		}

		/// <summary>
		/// For password lists, copies the user of the chosen item after the copy-username
		/// permission check. It returns without copying when no item matches itemID. Other
		/// connections go through ActionManager.CopyUserName.
		/// </summary>
		private void OnCopyUsername(object sender, EventArgs args)
		{
			if (connection.ConnectionType == ConnectionType.PasswordList && connection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
			{
				if (!ActionManager.CanCopyUserName(this.connection, this.Engine))
				{
					return;
				}

				var item = connection.Credentials.PasswordList.FirstOrDefault(x => x.Id == itemID);

				if (item == null)
				{
					return;
				}

				// Only a successful copy updates the copy record and shows the tray notification.
				if (ClipboardManager.Copy(item.User, false, true))
				{
					DataEntryConnectionTypeManager.TouchCopyUserName(this.connection, this.prompt);

					TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.RibbonCopyUserNameSmall);
				}

				return;
			}

			ActionManager.CopyUserName(this.connection, this.prompt);
		}

        /// <summary>
        /// Dispatches on the clicked column. Rows whose value column holds no PasswordHistory are
        /// ignored.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            TreeIter iter;

            if (!this.tvPasswordHistory.Model.GetIter(out iter, args.Path) ||
                this.tvPasswordHistory.Model.GetValue(iter, COLUMN_VALUE) is not PasswordHistory currentPasswordHistory)
            {
                return;
            }

            if (args.Column == colRevealPassword)
            {
                // Toggles the stored flag. The audit entry is written only when revealing, not
                // when hiding again.
                currentPasswordHistory.IsRevealed = !currentPasswordHistory.IsRevealed;

                if (currentPasswordHistory.IsRevealed)
                {
                    AddAuditEntry(MsgResources.PasswordHistoryWasRevealed);
                }

                this.storePasswordHistory.SetValue(
                    iter, 
                    COLUMN_PASSWORD, 
                    currentPasswordHistory.IsRevealed ? ActionManager.ResolvePasswordHistory(this.connection, currentPasswordHistory) : HIDDEN_PASSWORD);

                // Writing the flag into the store lets the reveal icon and the tooltip pick up the
                // new state on the next draw.
                this.storePasswordHistory.SetValue(iter, COLUMN_PASSWORD_REVEALED, currentPasswordHistory.IsRevealed);
                this.storePasswordHistory.SetValue(iter, COLUMN_VALUE, currentPasswordHistory);
            }
            else if (args.Column == colCopyPassword)
            {
                // Resolves the stored value before it goes to the clipboard. The object keeps its
                // stored password.
                var resolvedPassword = ActionManager.ResolvePasswordHistory(this.connection, currentPasswordHistory);

                // If the copy fails, nothing is recorded and no notification is shown.
                if (ClipboardManager.Copy(resolvedPassword, false, false))
                {
                    DataEntryConnectionTypeManager.TouchCopyPassword(this.connection, this.prompt);

                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordSmall);
                }
            }
            else if (args.Column == colRevertPassword)
            {
                // Writes the resolved value into the history object, so both branches below save
                // the plain password.
                currentPasswordHistory.Password = ActionManager.ResolvePasswordHistory(this.connection, currentPasswordHistory);

                // Changes are made on a refreshed connection. A null result stops the revert
                // without saving.
                var refreshConnection = ActionManager.DoRefreshBeforeEditEntry(null, this.connection, false);

                if (refreshConnection == null)
                {
                    return;
                }

                if (refreshConnection.ConnectionType == ConnectionType.PasswordList &&
                    refreshConnection.Credentials.CredentialType == CredentialResolverConnectionType.PasswordList)
                {
                    // Matched by ItemID. If the item is no longer in the list, nothing is saved.
                    var passwordItem = refreshConnection.Credentials.PasswordList.FirstOrDefault(p => p.Id == currentPasswordHistory.ItemID);

                    if (passwordItem == null)
                    {
                        return;
                    }

                    passwordItem.Password = currentPasswordHistory.Password;
                }
                else
                {
                    refreshConnection.HostPassword = currentPasswordHistory.Password;
                }

                ConnectionManager.SaveConnection(this.dataSource, refreshConnection);
                UIManager.ShowMessage(MsgResources.TheCredentialsBeenReverted);

                // Reloads the connection by ID after saving so the rows reflect the saved state,
                // and signals the reverted password to listeners.
                this.connection = this.Engine.FindConnection(this.connection.ID);
                OptionChangeManager.SignalChanges(this, "PasswordReverted", currentPasswordHistory.Password);
                this.LoadData(this.connection);
            }
            else if (args.Column == colPasswordAge)
            {
                this.selectedAgeHistory = currentPasswordHistory;

                if (this.selectorPopover == null)
                {
                    this.selectorPopover = new DateTimeSelectorPopover
                    {
                        ShowTimeSelection = true,
                        ShowDateSelection = true,
                        ShowSecondSelection = false,
                        RelativeTo = sender as Widget,
                        DateTime = currentPasswordHistory.PasswordAgeDateTime ?? currentPasswordHistory.ModifiedDateTime
                    };

                    this.selectorPopover.Hide();

                    // Runs on each close of the popover. It refreshes the connection and finds the
                    // selected entry there by comparing six fields. When the refresh is null or no
                    // entry matches, it shows a save-failed message. The finally block reloads the
                    // list in every case.
                    this.selectorPopover.Closed += (_, _) =>
                    {
                        var selectedHistory = this.selectedAgeHistory;

                        try
                        {
                            var refreshConnection = ActionManager.DoRefreshBeforeEditEntry(null, this.connection, false);

                            var history = refreshConnection?.MetaInformation.PasswordHistory.FirstOrDefault(h =>
                                h.ItemID == selectedHistory.ItemID &&
                                h.Password == selectedHistory.Password &&
                                h.ModifiedDateTimeString == selectedHistory.ModifiedDateTimeString &&
                                h.PasswordAge == selectedHistory.PasswordAge &&
                                h.ModifiedBy == selectedHistory.ModifiedBy &&
                                h.LoggedModifiedBy == selectedHistory.LoggedModifiedBy);

                            if (history == null)
                            {
                                UIManager.ShowMessage(MsgResources.SaveFailedPleaseTryAgain);
                                return;
                            }

                            // Stores the chosen age and stamps the entry with the current UTC time
                            // and both the Windows and logged-in user names.
                            history.PasswordAgeDateTime = this.selectorPopover.DateTime;
                            history.ModifiedDateTime = DateTime.UtcNow;
                            history.ModifiedBy = SecurityManager.CurrentWindowsUserName;
                            history.LoggedModifiedBy = Engine.Context.User.CurrentLoggedUserName;

                            AddAuditEntry(MsgResources.PasswordAgeHasBeenChanged);

                            ConnectionManager.SaveConnection(this.dataSource, refreshConnection);

                            UIManager.ShowMessage(MsgResources.PasswordAgeHasBeenChanged);
                        }
                        finally
                        {
                            this.connection = this.Engine.FindConnection(this.connection.ID);
                            this.LoadData(this.connection);
                        }
                    };
                }

                // A click while the popover is open closes it instead of moving it to the new row.
                if (this.selectorPopover.Visible)
                {
                    this.selectorPopover.Popdown();
                    return;
                }

                // Reset on each opening to the row's age date, or to its modified date when no age
                // is set.
                this.selectorPopover.DateTime = currentPasswordHistory.PasswordAgeDateTime ?? currentPasswordHistory.ModifiedDateTime;

                var area = this.tvPasswordHistory.GetCellArea(args.Path, this.colPasswordAge);

                // Moves the target rectangle down by its own height so the popover points just
                // below the cell. For example, a cell with Y = 40 and Height = 24 points at Y =
                // 64.
                area.Y += area.Height;

                this.selectorPopover.PointingTo = area;
                this.selectorPopover.Popup();
            }
        }

        /// <summary>
        /// RetVal stays false, so no tooltip shows, unless the pointer is over one of the action
        /// cells.
        /// </summary>
        private void OnQueryTooltip(object sender, QueryTooltipArgs args)
        {
            args.RetVal = false;

            // GetPathAtPos and GetCellArea work in bin-window coordinates, so the widget
            // coordinates of the query are converted first.
            this.tvPasswordHistory.ConvertWidgetToBinWindowCoords(args.X, args.Y, out var posX, out var posY);

            if (!this.tvPasswordHistory.GetPathAtPos(posX, posY, out var path) ||
                !this.tvPasswordHistory.Model.GetIter(out var iter, path))
            {
                return;
            }

            // Areas are fetched even for removed columns. Each test below checks that its column
            // is not null before the hit test.
            var revealArea = this.tvPasswordHistory.GetCellArea(path, this.colRevealPassword);
            var copyArea = this.tvPasswordHistory.GetCellArea(path, this.colCopyPassword);
            var revertArea = this.tvPasswordHistory.GetCellArea(path, this.colRevertPassword);
            var pwAgeArea = this.tvPasswordHistory.GetCellArea(path, this.colPasswordAge);

            string tooltipText;

            if (this.colRevealPassword != null && posX >= revealArea.X && posX <= revealArea.X + revealArea.Width && posY >= revealArea.Y && posY <= revealArea.Y + revealArea.Height)
            {
                // The text follows the row's current state, offering to hide a revealed password
                // and to reveal a hidden one.
                tooltipText = (bool)this.storePasswordHistory.GetValue(iter, COLUMN_PASSWORD_REVEALED) ?
                                  UIResources.lblHidePassword : UIResources.lblRevealPassword;
            }
            else if (this.colCopyPassword != null && posX >= copyArea.X && posX <= copyArea.X + copyArea.Width && posY >= copyArea.Y && posY <= copyArea.Y + copyArea.Height)
            {
                tooltipText = UIResources.lblCopyPassword;
            }
            else if (this.colRevertPassword != null && posX >= revertArea.X && posX <= revertArea.X + revertArea.Width && posY >= revertArea.Y && posY <= revertArea.Y + revertArea.Height)
            {
                tooltipText = UIResources.lblRevertPassword;
            }
            else if (this.colPasswordAge != null && posX >= pwAgeArea.X && posX <= pwAgeArea.X + pwAgeArea.Width && posY >= pwAgeArea.Y && posY <= pwAgeArea.Y + pwAgeArea.Height)
            {
                tooltipText = UIResources.lblPasswordAge;
            }
            else
            {
                return;
            }

            args.Tooltip.Text = tooltipText;

            args.RetVal = true;
        }

        /// <summary>
        /// Does nothing for a null or empty list, or when an item is already chosen. Cancelling the
        /// picker throws UserCancelConnectionException, which leaves the calling load or clear.
        /// </summary>
        private void SetPasswordListItemId(List<PasswordListItem> items)
        {
            if (items == null ||
                items.Count <= 0 ||
                !string.IsNullOrWhiteSpace(this.itemID))
            {
                return;
            }

            var result = UIManager.ShowSelectPasswordListEntry(items.ToArray(), this.connection, this.connection);

            if (result.Canceled)
            {
                throw new UserCancelConnectionException();
            }

            this.itemID = result.Result.Id;
        }

        /// <summary>
        /// Picks the eye icon per row from the revealed flag, read from storePasswordHistory rather
        /// than from the model argument.
        /// </summary>
        private void RevealPasswordTreeCellDataFunc(TreeViewColumn column, CellRenderer cell, ITreeModel model, TreeIter iter)
        {
            if (!(cell is CellRendererPixbuf cellPixbuf))
            {
                return;
            }

            cellPixbuf.Pixbuf = ImageResources.GetSvgSmallImage((bool)this.storePasswordHistory.GetValue(iter, COLUMN_PASSWORD_REVEALED) ? SvgNames.VisibilityOff : SvgNames.Visibility);
        }
    }
}
