/*
 * Shows one connection's password history in a dialog table and lets the user reveal or copy old
 * passwords. AwakeFromNib configures the header, the sort order, the table delegate and the dialog
 * buttons, then picks a history source: the remote data source, the connection's meta information,
 * or a user-chosen password-list entry. LoadHistory wraps each entry in a PasswordHistoryModel,
 * adds it to the array controller and observes its isRevealed key. StopObserving detaches those
 * observers and empties the controller, so it runs before each reload and on close. The nested
 * table delegate wires each row's copy button to put the resolved password on the clipboard.
 */
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Resources.Macos;
using Client;
using System.Collections;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("PasswordHistoryViewController")]
	public class PasswordHistoryViewController : BaseViewController
    {
        /// <summary>
        /// Created here rather than in the nib and set up in AwakeFromNib; AdditionalDialogControls
        /// exposes them.
        /// </summary>
        private readonly NSButton _clearHistoryButton = new NSButton();
        private readonly NSButton _copyUserNameButton = new NSButton();
        /// <summary>
        /// Set once the history has been cleared, so that OnBeforeOKClick refreshes the main view.
        /// </summary>
        private bool _historyWasCleared;
		/// <summary>
		/// Passed to the user-name copy, password-copy and view-logging calls.
		/// </summary>
		private readonly OpenSessionComment _openSessionComment;
        private Connection _connection;

        public PasswordHistoryViewController(IntPtr handle) : base(handle)
        {
        }
        
        [Export ("initWithCoder:")]
        public PasswordHistoryViewController(NSCoder coder) : base(coder)
        {
        }

		/// <summary>
		/// Loads the nib named by UIResources.FrmPasswordHistory from the main bundle; the outlets
		/// are only usable from AwakeFromNib onward.
		/// </summary>
		public PasswordHistoryViewController(Connection connection, OpenSessionComment prompt) :
			base(UIResources.FrmPasswordHistory, NSBundle.MainBundle)
		{
			this.Connection = connection;
			this._openSessionComment = prompt;
		}

        [Outlet]
        private NSArrayController acPasswordHistory { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSTableView tvPasswordHistory { get; set; }

		void ReleaseDesignerOutlets()
        {
            if (this.acPasswordHistory != null) {
                this.acPasswordHistory.Dispose ();
                this.acPasswordHistory = null;
            }

            if (this.hvHeaderView != null) {
                this.hvHeaderView.Dispose ();
                this.hvHeaderView = null;
            }

            if (this.tvPasswordHistory != null) {
                this.tvPasswordHistory.Dispose ();
                this.tvPasswordHistory = null;
            }
        }

        /// <summary>
        /// Administrators get both the clear-history and copy-user-name buttons; all other users
        /// get only copy-user-name.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => SecurityManager.IsAdministrator ? new[] {_clearHistoryButton, _copyUserNameButton} : new[] {_copyUserNameButton};

        public new PasswordHistoryView View => (PasswordHistoryView)base.View;

        private Connection Connection
        {
            get => this._connection;

            set => this._connection = value;
        }

        /// <summary>
        /// Despite the name, returns every PasswordHistoryModel the controller currently arranges,
        /// not only the selected rows. It returns an empty array when the outlet or its arranged
        /// objects are null.
        /// </summary>
        private PasswordHistoryModel[] SelectedPasswordHistoryModels
		{
			get
			{
				if (this.acPasswordHistory == null)
				{
					return new PasswordHistoryModel[0];
				}

				var objects = this.acPasswordHistory.ArrangedObjects();

				if (objects == null)
				{
					return new PasswordHistoryModel[0];
				}

				// Any arranged object that is not a PasswordHistoryModel is dropped.
				return objects.Where(x => x is PasswordHistoryModel).Cast<PasswordHistoryModel>().ToArray();
			}
		}

		public override void AwakeFromNib()
		{
			base.AwakeFromNib();

			this.hvHeaderView.Image = ImageResources.RibbonChangeHistoryLarge;
			this.hvHeaderView.Title = UIResources.FrmPasswordHistory_WizardTitle;

			// Ascending on ModificationDate puts the oldest change first.
			this.acPasswordHistory.SortDescriptors = new[] { new NSSortDescriptor("ModificationDate", true) };
			this.tvPasswordHistory.Delegate = new PasswordHistoryTableDelegate(this);

            // The dialog is read-only, so Cancel is hidden and OK is relabeled Close; this is
            // skipped when no host is attached.
            if (this.DialogHost != null)
            {
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = UIResources.butClose;
            }

            this._clearHistoryButton.Title = UIResources.butClearHistory;
            this._clearHistoryButton.BezelStyle = NSBezelStyle.Rounded;
            this._clearHistoryButton.Activated += ButtonClearHistoryOnActivated;

			this._copyUserNameButton.Title = UIResources.mnuClipboardUserName;
			this._copyUserNameButton.BezelStyle = NSBezelStyle.Rounded;
			this._copyUserNameButton.Activated += ButtonCopyUserNameOnActivated;


            var history = new PasswordHistory[0];

			// A remote password-history store takes precedence over the history kept in the
			// connection's own meta information.
			if (DataSourceManager.GetCurrentDataSource().PasswordHistory.IsRemote)
			{
				history = DataSourceManager.GetCurrentDataSource().PasswordHistory.Get(this.Connection);
			}
			else if (this.Connection?.MetaInformation != null)
			{
				history = this.Connection.MetaInformation.PasswordHistory;
				// Only a group connection whose credentials are of the group type narrows the
				// history to a chosen password-list entry. That step can throw
				// UserCancelConnectionException out of AwakeFromNib.
				if (this.Connection.ConnectionType == ConnectionType.Group)
				{
					if (this.Connection.Credentials.CredentialType == CredentialResolverConnectionType.Group)
					{
						history = this.GetPasswordListPasswordHistory();
					}
				}
			}
			else
			{
				// With no remote store and no meta information, nothing is loaded, so the table
				// stays empty and no observers are started.
				return;
			}

			LoadHistory(history);
		}

        /// <summary>
        /// Runs only after the user confirms. The cleared connection is saved, and then the
        /// observers are removed and the controller emptied before reloading from the meta
        /// information; the flag makes closing the dialog refresh the main view.
        /// </summary>
        private void ButtonClearHistoryOnActivated(object sender, EventArgs e)
        {
            if(this.Connection == null) return;

            if(this.Connection.MetaInformation == null) return;

            if(Kernel.UIService.ShowConfirmationMessage(MsgResources.ClearPasswordHistory, false))
            {
                this.Connection.ClearPasswordHistory();
                Kernel.ConnectionService.SaveConnection(Kernel.ConnectionService.DataSource, this.Connection);
                this.StopObserving();
                this.LoadHistory(this.Connection.MetaInformation.PasswordHistory);
                this._historyWasCleared = true;
            }
        }

		private void ButtonCopyUserNameOnActivated(object sender, EventArgs e)
		{
			ActionManager.CopyUserName(this.Connection, this._openSessionComment);
		}

        /// <summary>
        /// Resets IsRevealed on every model before closing. The observer only acts on a true value,
        /// so this hides the passwords without logging anything.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            this.SelectedPasswordHistoryModels.ForEach(x => x.IsRevealed = false);

            if (this._historyWasCleared)
                UIManager.RefreshView();

            return base.OnBeforeOKClick();
        }

        /// <summary>
        /// Detaches the isRevealed observers and empties the controller once the dialog closes.
        /// </summary>
        protected override void OnClose()
        {
            base.OnClose();
            this.StopObserving();
        }

        private void TouchPasswordHistory(string comment)
        {
            LogManager.LogConnectionViewed(this.Connection, comment, this._openSessionComment, ConnectionLogMessage.PasswordHistoryWasRevealed);
        }

        /// <summary>
        /// Fires on changes to a model's IsRevealed; when it is revealed, the view is logged and the
        /// real value resolved into the model.
        /// </summary>
        private void OnAcPasswordHistoryKeyPath(string path, NSObject ofObject, NSDictionary change)
        {
            if (!(ofObject is PasswordHistoryModel passwordHistory))
            {
                return;
            }

            // Hiding a row (IsRevealed false) neither logs nor clears the password. Each reveal
            // logs a view and resolves the password again.
            if (passwordHistory.IsRevealed)
            {
                this.TouchPasswordHistory(MsgResources.PasswordHistoryWasRevealed);

                passwordHistory.Password = ActionManager.ResolveSensitiveOrPassword(this.Connection, passwordHistory.PasswordHistory);
            }
        }

        /// <summary>
        /// An empty list returns an empty id without prompting the user. A canceled prompt throws
        /// UserCancelConnectionException instead of returning.
        /// </summary>
        private string SelectPasswordListEntry(List<PasswordListItem> availablePasswordList)
		{
			if (availablePasswordList.Count <= 0)
			{
				return string.Empty;
			}

			var result = Kernel.UIService.ShowSelectPasswordListEntry(availablePasswordList, this.Connection);

			if (result.Canceled)
			{
				throw new UserCancelConnectionException();
			}

			return result.Result.Id;
		}

		/// <summary>
		/// Observes every arranged model, not just the new ones, so StopObserving has to precede
		/// any reload, as the clear handler does.
		/// </summary>
		private void LoadHistory(PasswordHistory[] passwordHistories)
		{
			this.acPasswordHistory.AddRange(passwordHistories.Select(x => new PasswordHistoryModel(x)));
			this.SelectedPasswordHistoryModels.ForEach(x => this.StartObserving(x));
		}

        private void StopObserving()
        {
            // Observers are removed before Clear, because afterwards the models can no longer be
            // reached through the controller.
            this.SelectedPasswordHistoryModels.ForEach(x => ObservingHandler.StopObserving(x, "isRevealed", this.OnAcPasswordHistoryKeyPath));
            this.acPasswordHistory.Clear();
        }

        private void StartObserving(PasswordHistoryModel model)
        {
            ObservingHandler.StartObserving(model, "isRevealed", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Old, OnAcPasswordHistoryKeyPath);
        }

		/// <summary>
		/// When the credentials have no password list, the full root history is returned
		/// unfiltered. Otherwise administrators choose from every entry, and other users only from
		/// entries that have no roles or a role they hold. The history is then filtered to the
		/// chosen entry. Example: entries A (no roles) and B (a role the user lacks) leave only A
		/// offered, so only items whose ItemID equals A's id remain.
		/// </summary>
		private PasswordHistory[] GetPasswordListPasswordHistory()
		{
			var availablePasswordList = new List<PasswordListItem>();

			// Init password history with the root connection
			var passwordHistory = this.Connection.MetaInformation.PasswordHistory;

			if (this.Connection.Credentials.PasswordList != null)
			{
				// Retrieve the selected RDM password list entry
				if (SecurityManager.IsAdministrator)
				{
					availablePasswordList.AddRange(this.Connection.Credentials.PasswordList);
				}
				else
				{
					availablePasswordList.AddRange(this.Connection.Credentials.PasswordList.Where(x => x.Roles == null || x.Roles.Length == 0 || SecurityRoleManager.UserHasRole(x.Roles, SecurityManager.UserInfoIDValue, SecurityManager.CurrentLoggedUserName)));
				}

				var selectedPasswordListId = this.SelectPasswordListEntry(availablePasswordList);

				passwordHistory = passwordHistory.Where(x => x.ItemID == selectedPasswordListId).ToArray();
			}

			return passwordHistory;
		}

        /// <summary>
        /// Hooks the per-row copy buttons, which live in the nib's row layout rather than in this
        /// controller.
        /// </summary>
        private class PasswordHistoryTableDelegate : NSTableViewDelegate
        {
            private readonly PasswordHistoryViewController _viewController;

            public PasswordHistoryTableDelegate(PasswordHistoryViewController viewController)
            {
                this._viewController = viewController;
            }

            /// <summary>
            /// Assumes the copy button is the first subview of the row's sixth subview. Any row
            /// that does not match this layout is silently left unwired.
            /// </summary>
            public override void DidAddRowView(NSTableView tableView, NSTableRowView rowView, nint row)
            {
                if (rowView == null || rowView.Subviews == null || rowView.Subviews.Length < 6)
                {
                    return;
                }

                var copyButtonContainerView = rowView.Subviews[5];

                if (copyButtonContainerView == null || copyButtonContainerView.Subviews == null || copyButtonContainerView.Subviews.Length < 1)
                {
                    return;
                }

                if (!(copyButtonContainerView.Subviews[0] is NSButton button))
                {
                    return;
                }

                // Rows can be added again as the table scrolls, so any earlier attachment of this
                // handler is removed before it is added.
                button.Activated -= ButtonOnActivated;
                button.Activated += ButtonOnActivated;
            }

            /// <summary>
            /// Walks from the button to its cell view and that cell's PasswordHistoryModel,
            /// returning quietly if any step fails.
            /// </summary>
            private void ButtonOnActivated(object sender, EventArgs e)
            {
                if (!(sender is NSButton button))
                {
                    return;
                }

                if (!(button.Superview is NSTableCellView tableCellView))
                {
                    return;
                }

                if (!(tableCellView.ObjectValue is PasswordHistoryModel passwordHistoryModel))
                {
                    return;
                }

                // Resolves the password from the stored history entry instead of the model's
                // Password, so copying works whether or not the row is revealed.
                var success = ClipboardManager.CopySecure(ActionManager.ResolveSensitiveOrPassword(this._viewController.Connection, passwordHistoryModel.PasswordHistory));

                // The copy is only logged and announced with a status tooltip when the clipboard
                // write succeeds; a failure does nothing.
                if (success)
                {
                    DataEntryConnectionTypeManager.TouchCopyPassword(this._viewController.Connection, this._viewController._openSessionComment);
                    Kernel.UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                }
            }
        }
    }
}
