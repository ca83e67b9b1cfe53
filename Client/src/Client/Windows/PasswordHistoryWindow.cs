/*
 * A modal dialog that lists the password history of one connection in a tree view and offers
 * per-row actions to reveal, copy, revert or re-date a past password. The constructor binds the
 * builder widgets, drops action columns the user's permissions or the data source do not allow,
 * then calls LoadData. LoadData takes histories either from the remote password-history source or
 * from the connection's metadata, and for Hub password-list entries narrows them to one list item;
 * FillStore writes each history into the list store. Row activation dispatches on the clicked
 * column, and revert or age changes refresh the entry, save it and reload the list. The itemID
 * field is chosen once by a user prompt and is then shared by loading, clearing and username
 * copying.
 */
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Client.Views.Controls;
using SD = System.Drawing;
using System.Collections.Generic;

namespace Client.Windows
{
    public class PasswordHistoryWindow : BaseModalDialog
    {
        /// <summary>
        /// Indexes into storePasswordHistory; FillStore's AppendValues passes values in exactly
        /// this order, so the two must change together.
        /// </summary>
        private const int COLUMN_USERNAME = 0;
        private const int COLUMN_MODIFIED_DATE_TIME = 1;
        private const int COLUMN_MODIFIED_BY = 2;
        private const int COLUMN_PASSWORD = 3;
        private const int COLUMN_AGE = 4;
        private const int COLUMN_PASSWORD_REVEALED = 5;
        /// <summary>
        /// This column holds the PasswordHistory object itself, which row activation reads back to
        /// act on the row.
        /// </summary>
        private const int COLUMN_VALUE = 6;
        /// <summary>
        /// Shown in the password column whenever a row is not revealed, so the real value is
        /// resolved only on demand.
        /// </summary>
        private const string HIDDEN_PASSWORD = "••••••••";

        [UI] private Button butClearHistory;
        [UI] private Button butCopyUsername;
        [UI] private Button butOk;
        [UI] private ListStore storePasswordHistory;
        [UI] private TreeView tvPasswordHistory;
        [UI] private TreeViewColumn colCopyPassword;
        [UI] private TreeViewColumn colRevealPassword;
        [UI] private TreeViewColumn colRevertPassword;
        [UI] private TreeViewColumn colPasswordAge;

        private readonly Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource;
        /// <summary>
        /// Created on the first password-age click and reused afterwards, together with its single
        /// Closed handler.
        /// </summary>
        private DateTimeSelectorPopover selectorPopover;
        /// <summary>
        /// Row whose age is being edited; the shared Closed handler reads it instead of capturing a
        /// row, because it is attached only once.
        /// </summary>
        private PasswordHistory selectedPasswordHistory;
        private Connection connection;
        private OpenSessionComment prompt;
        /// <summary>
        /// Password-list item the window is scoped to; blank until SetPasswordListItemId prompts,
        /// and never changed afterwards.
        /// </summary>
        private string itemID;

        /// <summary>
        /// Creates a fresh builder so the private constructor can take both the root widget and the
        /// field bindings from the same instance.
        /// </summary>
        public PasswordHistoryWindow(ConnectionEngine engine, Connection connection, OpenSessionComment prompt, bool inProperties)
            : this(engine, connection, prompt, inProperties, BuilderHelper.CreateBuilder())
        {
        }

        private PasswordHistoryWindow(ConnectionEngine engine, Connection connection, OpenSessionComment prompt, bool inProperties, Builder builder)
            : base(engine, BuilderHelper.GetRootWidget(builder))
        {
            // Must run first: it fills the [UI] fields that every later step in the constructor
            // dereferences.
            builder.Autoconnect(this);
            this.Translate();
            this.connection = connection;
            this.prompt = prompt;
            this.dataSource = Engine.DataSource;
            // Column count before any removals, used below to tell whether all four optional
            // action columns were dropped.
            uint nColumns = this.tvPasswordHistory.NColumns;

            // Revert is offered only to users who can edit and only when the window was not opened
            // from the entry's properties.
            if (CanEdit && !inProperties)
            {
                (this.colRevertPassword.Cells[0] as CellRendererPixbuf).Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.Revert, ImagePaletteType.AccessoryMenu);
            }
            else
            {
                // Removed columns are set to null; the null checks in OnQueryTooltip and the
                // column comparisons in OnRowActivated rely on this.
                this.tvPasswordHistory.RemoveColumn(this.colRevertPassword);
                this.colRevertPassword = null;
            }

            // Reveal and copy share one permission check, so they are kept or removed together.
            if (Engine.Security.CanViewPassword(this.connection, false, false))
            {
                // Chooses the icon per row from the revealed flag, so toggling a row changes only
                // that row's icon.
                this.colRevealPassword.SetCellDataFunc(this.colRevealPassword.Cells[0], RevealPasswordTreeCellDataFunc);
                (this.colCopyPassword.Cells[0] as CellRendererPixbuf).Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.CopyPassword, ImagePaletteType.AccessoryMenu);
            }
            else
            {
                this.tvPasswordHistory.RemoveColumn(this.colRevealPassword);
                this.colRevealPassword = null;
                this.tvPasswordHistory.RemoveColumn(this.colCopyPassword);
                this.colCopyPassword = null;
            }

            // The age column needs both edit rights and data-source support for password age.
            if (CanEdit && this.dataSource.PasswordHistory.IsPasswordAgeSupported)
            {
                (this.colPasswordAge.Cells[0] as CellRendererPixbuf).Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.PasswordAge, ImagePaletteType.AccessoryMenu);
            }
            else
            {
                this.tvPasswordHistory.RemoveColumn(this.colPasswordAge);
                this.colPasswordAge = null;
            }

            // The four optional columns are revert, reveal, copy and age; only when all four are
            // gone does the count drop by at least four (for example 7 to 3), and the tooltip
            // handler, which only serves those cells, is detached.
            if (this.tvPasswordHistory.NColumns + 4 <= nColumns)
                this.tvPasswordHistory.QueryTooltip -= OnQueryTooltip;

            // Clearing needs all three: an admin or vault owner, permission on the root entry, and
            // a data source that allows it.
            this.butClearHistory.Visible = Engine.IsAdminOrVaultOwner && Engine.RootConnection.Root.AllowClearPasswordHistory && ConnectionManager.DataSource.PasswordHistory.AllowClearHistory;

            // For Hub password-list entries this can prompt for a list item, and a cancelled
            // prompt throws out of the constructor.
            LoadData(this.connection);
        }

        private bool CanEdit
        {
            get
            {
                // when opening root properties, security manager checks the ENGINE'S current role, not that of the connection, and since
                // you can't edit your own connection role, it defaults to false, so we check the role's CanEditRoot instead.
                return this.connection.ConnectionType != ConnectionType.Root ? Engine.Security.CanEdit(this.connection).Result : Engine.Role.CanEditRoot;
            }
        }

        /// <summary>
        /// Logs a connection-viewed audit record with the given text and the session comment; it is
        /// used both for reveals and for age changes.
        /// </summary>
        private void AddAuditEntry(string value)
        {
            LogManager.LogConnectionViewed(Engine, this.connection, value, this.prompt, ConnectionLogMessage.PasswordHistoryWasRevealed);
        }

        /// <summary>
        /// Appends without clearing, so every caller clears storePasswordHistory first. Because the
        /// revealed flag lives on each PasswordHistory object, a row stays revealed across reloads;
        /// the age column prefers the PasswordAgo text and falls back to the formatted age date
        /// when that text is null or empty.
        /// </summary>
        private void FillStore(IEnumerable<PasswordHistory> histories)
        {
            foreach (var currentHistory in histories)
            {
                this.storePasswordHistory.AppendValues
                (
                    currentHistory.LoggedModifiedBy,
                    currentHistory.ModifiedDateTimeString,
                    currentHistory.ModifiedBy,
                    currentHistory.IsRevealed ? ActionManager.ResolvePasswordHistory(Engine, this.connection, currentHistory) : HIDDEN_PASSWORD,
                    string.IsNullOrEmpty(currentHistory.PasswordAgo) ? currentHistory.PasswordAgeDateTimeString : currentHistory.PasswordAgo,
                    currentHistory.IsRevealed,
                    currentHistory
                );
            }
        }
        /// <summary>
        /// Collects the password-list items the user may see: admins and vault owners see every
        /// item, other users only items with no roles or with a role they hold. It lets
        /// SetPasswordListItemId pick an item from those, then returns only the histories tagged
        /// with the chosen itemID. The Where is deferred, so it reads itemID when FillStore
        /// enumerates it.
        /// </summary>
        private IEnumerable<PasswordHistory> GetPasswordListHistory()
        {
            List<PasswordListItem> items = new List<PasswordListItem>();
            var histories = this.connection.MetaInformation.PasswordHistory;
            if (this.connection.Credentials.PasswordList != null)
            {
                if (Engine.IsAdminOrVaultOwner)
                {
                    items.AddRange(this.connection.Credentials.PasswordList);
                }
                else
                {
                    items.AddRange(this.connection.Credentials.PasswordList.Where(x => x.Roles == null || x.Roles.Length == 0 || Engine.Context.Role.UserHasRole(x.Roles, Engine.Context.UserInfoID, Engine.Context.User.CurrentLoggedUserName, false)));
                }
            }
            // With a null password list, items stays empty, no prompt appears, and the filter uses
            // whatever itemID is already set.
            SetPasswordListItemId(items);
            return histories.Where(x => x.ItemID == itemID);
        }

        private void LoadData(Connection connection)
        {
            // A null connection returns before the store is cleared, so the previous rows remain.
            if (connection == null)
            {
                return;
            }

            storePasswordHistory.Clear();
            
            IEnumerable<PasswordHistory> histories;
            
            if (this.dataSource.PasswordHistory.IsRemote)
            {
                // Hub password-list entries must be scoped to one item before the remote source
                // can return that item's history.
                if (connection.ConnectionType == ConnectionType.RdmPasswordListEntry && connection.Credentials.CredentialType == CredentialResolverConnectionType.Hub)
                {
                    // Same visibility rule as GetPasswordListHistory, written inline with the
                    // admin check first.
                    SetPasswordListItemId(connection.Credentials.PasswordList.Where(x => Engine.IsAdminOrVaultOwner || x.Roles == null || x.Roles.Length == 0 || Engine.Context.Role.UserHasRole(x.Roles, Engine.Context.UserInfoID, Engine.Context.User.CurrentLoggedUserName, false)).ToList());
                    histories = this.dataSource.PasswordHistory.GetForPasswordList(connection, itemID);
                }
                else
                {
                    histories = this.dataSource.PasswordHistory.Get(connection);
                }
            }
            else
            {
                // Returning here leaves the list empty, since the store has already been cleared.
                if (connection.MetaInformation == null)
                {
                    return;
                }

                // Resolves the connection's passwords before the history is read from its
                // metadata.
                ConnectionManager.DataSource.ResolvePasswords(Engine, connection);
                histories = connection.MetaInformation.PasswordHistory;
                // Hub password-list entries replace the full metadata history with the history of
                // the chosen item.
                if (connection.ConnectionType == ConnectionType.RdmPasswordListEntry && connection.Credentials.CredentialType == CredentialResolverConnectionType.Hub)
                {
                    histories = GetPasswordListHistory();
                }
            }
            FillStore(histories);
        }

        /// <summary>
        /// The confirmation text depends on whether the data source links password history to entry
        /// history.
        /// </summary>
        private void OnClearHistory(object sender, EventArgs args)
        {
            if (!UIManager.ShowConfirmationMessage(this.dataSource.PasswordHistory.ArePasswordAndEntryHistoriesLinked ? MsgResources.ClearEntryHistory : MsgResources.ClearPasswordHistory))
            {
                return;
            }

            // Non-Hub entries drop their whole history, while Hub entries remove only the current
            // item's history and keep the other items' histories.
            if (connection.Credentials.CredentialType != CredentialResolverConnectionType.Hub)
            {
                this.connection.ClearPasswordHistory();
            }
            else
            {
                this.connection.MetaInformation.PasswordHistory = this.connection.MetaInformation.PasswordHistory.Where(x => x.ItemID != itemID).ToArray();
            }

            // Remote sources clear on their side and are queried again, while local entries are
            // saved, logged and refilled from their own metadata.
            if (this.dataSource.PasswordHistory.IsRemote)
            {
                this.dataSource.PasswordHistory.ClearPasswordHistory(this.connection);
                this.storePasswordHistory.Clear();

                FillStore(this.connection.ConnectionType == ConnectionType.RdmPasswordListEntry && this.connection.Credentials.CredentialType == CredentialResolverConnectionType.Hub ? this.dataSource.PasswordHistory.GetForPasswordList(this.connection, itemID) : this.dataSource.PasswordHistory.Get(this.connection));
            }
            else
            {
                ConnectionManager.SaveConnection(this.dataSource, this.connection, null, true, true);

                LogManager.LogConnectionPasswordHistoryCleared(Engine, this.connection);

                storePasswordHistory.Clear();
                FillStore(this.connection.Credentials.CredentialType == CredentialResolverConnectionType.Hub ? GetPasswordListHistory() : this.connection.MetaInformation.PasswordHistory);
            }
        }

        /// <summary>
        /// For Hub password-list entries the username comes from the item matching itemID; if no
        /// item matches or copying is not allowed, nothing is copied. Other entries go through the
        /// general copy action.
        /// </summary>
        private void OnCopyUsername(object sender, EventArgs args)
        {
            if (connection.ConnectionType == ConnectionType.RdmPasswordListEntry && connection.Credentials.CredentialType == CredentialResolverConnectionType.Hub)
            {
                if (!ActionManager.CanCopyUserName(Engine, connection))
                {
                    return;
                }

                PasswordListItem item = connection.Credentials.PasswordList.FirstOrDefault(x => x.Id == itemID);

                if (item == null)
                {
                    return;
                }

                // The usage touch and the tray notice happen only if the clipboard copy succeeds.
                if (ClipboardManager.Copy(Engine, item.User, false, true))
                {
                    DataEntryConnectionTypeManager.TouchCopyUserName(Engine, this.connection, prompt);
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
                        MsgResources.UserNameWasCopiedInTheClipboard, ImageResources.GetSvgSmallImage(SvgNames.CopyUserName, ImagePaletteType.Toolbar));
                }
            }
            else
            {
                ActionManager.CopyUserName(Engine, this.connection, prompt);
            }
        }

        /// <summary>
        /// Dispatches on the clicked column. A removed column is null and never equals args.Column,
        /// so its action cannot run.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            TreeIter iter;

            if (!tvPasswordHistory.Model.GetIter(out iter, args.Path))
            {
                return;
            }

            if (!(tvPasswordHistory.Model.GetValue(iter, COLUMN_VALUE) is PasswordHistory currentPasswordHistory))
            {
                return;
            }

            if (args.Column == colRevealPassword)
            {
                // The flag is flipped on the history object itself, which is also held in the
                // store, so a reload keeps the state.
                currentPasswordHistory.IsRevealed = !currentPasswordHistory.IsRevealed;

                // Only revealing is audited; hiding writes no log entry.
                if (currentPasswordHistory.IsRevealed)
                {
                    AddAuditEntry(MsgResources.PasswordHistoryWasRevealed);
                }

                storePasswordHistory.SetValue(iter, COLUMN_PASSWORD, currentPasswordHistory.IsRevealed ? ActionManager.ResolvePasswordHistory(Engine , connection, currentPasswordHistory) : HIDDEN_PASSWORD);
                // Updating the flag also makes RevealPasswordTreeCellDataFunc swap the eye icon on
                // the next redraw.
                storePasswordHistory.SetValue(iter, COLUMN_PASSWORD_REVEALED, currentPasswordHistory.IsRevealed);
                storePasswordHistory.SetValue(iter, COLUMN_VALUE, currentPasswordHistory);
            }
            else if (args.Column == colCopyPassword)
            {
                // The password is resolved for the copy only; the history object keeps its stored one.
                var resolvedPassword = ActionManager.ResolvePasswordHistory(Engine, this.connection, currentPasswordHistory);
                // The usage touch and the tray notice happen only if the clipboard copy succeeds.
                if (ClipboardManager.Copy(Engine, resolvedPassword, false, false))
                {
                    DataEntryConnectionTypeManager.TouchCopyPassword(Engine, connection, prompt);
                    TrayNotifierManager.ShowStatusToolTip(MsgResources.ClipboardNotification,
                        MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.GetSvgSmallImage(SvgNames.CopyPassword, ImagePaletteType.Toolbar));
                }
            }
            else if (args.Column == colRevertPassword)
            {
                // The history object is overwritten with the resolved password before the refresh,
                // so the value written back below is the plain value.
                currentPasswordHistory.Password = ActionManager.ResolvePasswordHistory(Engine, this.connection, currentPasswordHistory);
                var conToBeChanged = ActionManager.DoRefreshBeforeEditEntry(Engine, null, this.connection, false);
                // A null refresh result ends the revert with nothing saved.
                if (conToBeChanged == null)
                {
                    return;
                }

                if (conToBeChanged.ConnectionType == ConnectionType.RdmPasswordListEntry && conToBeChanged.Credentials.CredentialType == CredentialResolverConnectionType.Hub)
                {
                    // Matched on the history's own ItemID rather than the window's itemID field.
                    PasswordListItem item = conToBeChanged.Credentials.PasswordList.FirstOrDefault(p => p.Id == currentPasswordHistory.ItemID);

                    if (item == null)
                    {
                        return;
                    }

                    item.Password = currentPasswordHistory.Password;
                }
                else
                {
                    conToBeChanged.HostPassword = currentPasswordHistory.Password;
                }

                ConnectionManager.SaveConnection(this.dataSource, conToBeChanged, null, true, true);
                UIManager.ShowMessage(MsgResources.TheCredentialsBeenReverted);
                // Switches to the engine's current instance of this entry before reloading, so the
                // list shows what was just saved.
                this.connection = Engine.FindConnection(this.connection.ID);
                OptionChangeManager.SignalChanges(this, "PasswordReverted", currentPasswordHistory.Password);
                LoadData(this.connection);
            }
            else if (args.Column == colPasswordAge)
            {
                // The Closed handler is attached once at creation and runs on every close,
                // including the toggle close below. It therefore saves the age each time the
                // popover closes.
                if (this.selectorPopover == null)
                {
                    this.selectorPopover = new DateTimeSelectorPopover()
                    {
                        ShowTimeSelection = true,
                        ShowDateSelection = true,
                        ShowSecondSelection = false,
                        RelativeTo = sender as Widget,
                        DateTime =  currentPasswordHistory.PasswordAgeDateTime ?? currentPasswordHistory.ModifiedDateTime,
                    };
                    this.selectorPopover.Hide();
                    this.selectorPopover.Closed += (s, e) =>
                    {
                        try
                        {
                            // Refreshes the entry before editing, then finds the selected history
                            // in it by comparing six fields rather than by object reference. A
                            // null refresh result or no match shows the save-failed message.
                            Connection connectionToUpdate = ActionManager.DoRefreshBeforeEditEntry(Engine, null, this.connection, false);
                            PasswordHistory selected = this.selectedPasswordHistory;
                            PasswordHistory passwordHistory = connectionToUpdate?.MetaInformation.PasswordHistory.FirstOrDefault(h => h.ItemID == selected.ItemID && h.Password == selected.Password && h.ModifiedDateTimeString == selected.ModifiedDateTimeString && h.PasswordAge == selected.PasswordAge && h.ModifiedBy == selected.ModifiedBy && h.LoggedModifiedBy == selected.LoggedModifiedBy);
                            if (passwordHistory == null)
                            {
                                UIManager.ShowMessage(MsgResources.SaveFailedPleaseTryAgain);
                                return;
                            }
                            passwordHistory.PasswordAgeDateTime = this.selectorPopover.DateTime;
                            // Besides the new age, the entry is stamped with the current UTC time
                            // and with both the Windows user and the logged-in user as modifiers.
                            passwordHistory.ModifiedDateTime = DateTime.UtcNow;
                            passwordHistory.ModifiedBy = SecurityManager.CurrentWindowsUserName;
                            passwordHistory.LoggedModifiedBy = Engine.Context.User.CurrentLoggedUserName;
                            AddAuditEntry(MsgResources.PasswordAgeHasBeenChanged);
                            ConnectionManager.SaveConnection(this.dataSource, connectionToUpdate, null, true, true);
                            UIManager.ShowMessage(MsgResources.PasswordAgeHasBeenChanged);
                        }
                        finally
                        {
                            // Runs on success and on the early return alike, so the list always
                            // reloads from the engine's current instance.
                            this.connection = Engine.FindConnection(this.connection.ID);
                            LoadData(this.connection);
                        }
                    };
                }

                // Clicking an age cell while the popover is open closes it, which also triggers
                // the save in the Closed handler.
                if (this.selectorPopover.Visible)
                {
                    this.selectorPopover.Popdown();
                    return;
                }

                this.selectedPasswordHistory = currentPasswordHistory;
                // Starts from the stored age date, or from the modification date when no age is
                // set.
                this.selectorPopover.DateTime = currentPasswordHistory.PasswordAgeDateTime ?? currentPasswordHistory.ModifiedDateTime;
                var pointTo = tvPasswordHistory.GetCellArea(args.Path, this.colPasswordAge);
                // Moves the anchor to the cell's bottom edge: a cell at Y=40 with Height=24
                // becomes 64, so the popover opens below the row.
                pointTo.Y += pointTo.Height;
                this.selectorPopover.PointingTo = pointTo;
                this.selectorPopover.Popup();
            }
        }

        /// <summary>
        /// Shows a tooltip only over the four action cells. RetVal stays false, and no tooltip
        /// appears, when the pointer is over no row or over another column.
        /// </summary>
        private void OnQueryTooltip(object sender, QueryTooltipArgs args)
        {
            args.RetVal = false;
            // GetCellArea returns bin-window coordinates, so the pointer position is converted
            // before comparing.
            tvPasswordHistory.ConvertWidgetToBinWindowCoords(args.X,  args.Y, out int binX, out int binY);
            if (!tvPasswordHistory.GetPathAtPos(binX, binY, out TreePath path) || !tvPasswordHistory.Model.GetIter(out TreeIter iter, path))
            {
                return;
            }

            var revealCellRect = tvPasswordHistory.GetCellArea(path, this.colRevealPassword);
            var copyCellRect = tvPasswordHistory.GetCellArea(path, this.colCopyPassword);
            var revertCellRect = tvPasswordHistory.GetCellArea(path, this.colRevertPassword);
            var passwordAgeRect = tvPasswordHistory.GetCellArea(path, this.colPasswordAge);
            string text;



            // Bounds are inclusive, so a reveal cell at X=100 with Width=24 matches binX from 100
            // to 124; where cells share an edge, the earlier check wins. The null checks skip
            // columns the constructor removed.
            if (this.colRevealPassword != null && binX >= revealCellRect.X && binX <= revealCellRect.X + revealCellRect.Width && binY >= revealCellRect.Y && binY <= revealCellRect.Y + revealCellRect.Height)
            {
                // The text follows the row's stored revealed flag, so it reads hide when the
                // password is shown.
                text = (bool)storePasswordHistory.GetValue(iter, COLUMN_PASSWORD_REVEALED) ? UIResources.lblHidePassword : UIResources.lblRevealPassword;
            }
            else if (this.colCopyPassword != null && binX >= copyCellRect.X && binX <= copyCellRect.X + copyCellRect.Width && binY >= copyCellRect.Y && binY <= copyCellRect.Y + copyCellRect.Height)
            {
                text = UIResources.lblCopyPassword;
            }
            else if (this.colRevertPassword != null && binX >= revertCellRect.X && binX <= revertCellRect.X + revertCellRect.Width && binY >= revertCellRect.Y && binY <= revertCellRect.Y + revertCellRect.Height)
            {
                text = UIResources.lblRevertPassword;
            } 
            else if (this.colPasswordAge != null && binX >= passwordAgeRect.X && binX <= passwordAgeRect.X + passwordAgeRect.Width && binY >= passwordAgeRect.Y && binY <= passwordAgeRect.Y + passwordAgeRect.Height)
            {
                text = UIResources.lblPasswordAge;
            }
            else
            {
                return;
            }

            args.Tooltip.Text = text;
            args.RetVal = true;
        }

        /// <summary>
        /// Does nothing for a null or empty list, or when itemID is already set, so the user is
        /// asked at most once per window. Cancelling the prompt throws
        /// UserCancelConnectionException through LoadData to its caller.
        /// </summary>
        private void SetPasswordListItemId(List<PasswordListItem> items)
        {
            if (items == null || items.Count <= 0)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(itemID))
            {
                var result = UIManager.ShowSelectPasswordListEntry(items.ToArray(), this.connection, this.connection);
                if (result.Canceled)
                {
                    throw new UserCancelConnectionException();
                }

                this.itemID = result.Result.Id;
            }
        }

        /// <summary>
        /// Revealed rows show the visibility-off icon and hidden rows the visibility icon. The flag
        /// is read from storePasswordHistory directly rather than from the model argument, and
        /// non-pixbuf cells are left untouched.
        /// </summary>
        private void RevealPasswordTreeCellDataFunc(TreeViewColumn column, CellRenderer cell, ITreeModel model, TreeIter iter)
        {
            if (!(cell is CellRendererPixbuf cellRendererPixbuf))
            {
                return;
            }

            cellRendererPixbuf.Pixbuf = (Pixbuf)ImageResources.GetSvgSmallImage((bool)storePasswordHistory.GetValue(iter, COLUMN_PASSWORD_REVEALED) ? SvgNames.VisibilityOff : SvgNames.Visibility, ImagePaletteType.AccessoryMenu);
        }
    }
}
