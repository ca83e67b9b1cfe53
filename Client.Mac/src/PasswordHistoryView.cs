/*
 * Shows a connection's password history in a table bound to an array controller and sorted by
 * date, inside a dialog host. AwakeFromNib sets up the header, sorting, table delegate and dialog
 * buttons, then loads the history. Loading wraps each PasswordHistory entry in a
 * PasswordHistoryModel and observes its IsRevealed key so that revealing a password writes a log
 * entry; unloading removes those observers before emptying the controller. The table delegate
 * wires each row's copy button to put that row's password on the clipboard. On OK every entry is
 * hidden again and the main view refreshed if history was cleared, and closing unloads the
 * history.
 */
using System;
using System.Collections.Generic;
using Foundation;
using AppKit;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Core;
using Core.Graphics;
using Client;
using Client.Scaffolds;
using Daldevel.Utils;
using Daldevel.UIGrid;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name so the nib can create
    /// it.
    /// </summary>
    [Register("PasswordHistoryView")]
    public class PasswordHistoryView : BaseView
    {
        #region Constructors

        public PasswordHistoryView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PasswordHistoryView(NSCoder coder) : base(coder)
        {
        }

        #endregion

        /// <summary>
        /// The view has no outlets, so there is nothing to release.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
        }
    }

    [Register("PasswordHistoryViewController")]
    public class PasswordHistoryViewController : BaseViewController
    {
        #region Fields

        /// <summary>
        /// Both buttons are built in code rather than in the nib; they reach the dialog through
        /// AdditionalDialogControls and are configured in AwakeFromNib.
        /// </summary>
        private readonly NSButton clearHistoryButton = new NSButton();
        private readonly NSButton copyUserNameButton = new NSButton();
        /// <summary>
        /// Passed unchanged to the user name copy, password copy tracking and reveal logging calls.
        /// </summary>
        private readonly OpenSessionComment prompt;
        /// <summary>
        /// Set only after a confirmed clear; OnBeforeOKClick reads it to decide whether the main
        /// view needs refreshing.
        /// </summary>
        private bool historyCleared;
        private Connection connection;

        #endregion

        #region Constructors

        public PasswordHistoryViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public PasswordHistoryViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle; the connection may be null,
        /// which the later checks allow for.
        /// </summary>
        public PasswordHistoryViewController(Connection connection, OpenSessionComment prompt) : base(nameof(PasswordHistoryViewController), NSBundle.MainBundle)
        {
            this.Connection = connection;
            this.prompt = prompt;
        }

        #endregion

        #region Outlets

        /// <summary>
        /// Holds the PasswordHistoryModel objects that the table displays.
        /// </summary>
        [Outlet]
        AppKit.NSArrayController acPasswordHistory { get; set; }

        [Outlet]
        Client.HeaderView hvHeaderView { get; set; }

        [Outlet]
        AppKit.NSTableView tvPasswordHistory { get; set; }

        /// <summary>
        /// Each outlet is disposed and nulled, so a second call finds nothing and does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acPasswordHistory != null)
            {
                acPasswordHistory.Dispose();
                acPasswordHistory = null;
            }

            if (hvHeaderView != null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }

            if (tvPasswordHistory != null)
            {
                tvPasswordHistory.Dispose();
                tvPasswordHistory = null;
            }
        }

        #endregion

        /// <summary>
        /// Only administrators get the clear button; everyone gets the copy user name button. The
        /// check runs on every access, not once.
        /// </summary>
        public override IEnumerable<NSControl> AdditionalDialogControls => Managers.SecurityManager.IsAdministrator
            ? new []{ this.clearHistoryButton, this.copyUserNameButton }
            : new[] { this.copyUserNameButton };

        public new PasswordHistoryView View => (PasswordHistoryView)base.View;

        private Connection Connection
        {
            get => this.connection;
            set => this.connection = value;
        }
        /// <summary>
        /// Reads the controller's arranged objects in their sorted order and keeps only
        /// PasswordHistoryModel items; returns an empty array when the outlet is not connected or
        /// nothing is arranged, so callers can iterate without null checks.
        /// </summary>
        private PasswordHistoryModel[] PasswordHistoryModels
        {
            get
            {
                if (this.acPasswordHistory == null)
                {
                    return new PasswordHistoryModel[0];
                }

                var passwordHistoryModels = this.acPasswordHistory.ArrangedObjects();

                if (passwordHistoryModels == null)
                {
                    return new PasswordHistoryModel[0];
                }

                return passwordHistoryModels.Where(x => x is PasswordHistoryModel).Cast<PasswordHistoryModel>().ToArray();
            }
        }

        #region Base class override

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // header
            hvHeaderView.Image = ImageResources.RibbonChangeHistoryLarge;
            hvHeaderView.Title = UIResources.FrmPasswordHistory_WizardTitle;

            // sorting
            this.acPasswordHistory.SortDescriptors =
                new[] { new NSSortDescriptor("Date", true) };

            // delegate
            tvPasswordHistory.Delegate = new ModifiedCustomNSTableViewDelegate(this);

            // buttons
            if (this.DialogHost != null)
            {
                // With the cancel button hidden and OK retitled to Close, the dialog has a single
                // exit that goes through OnBeforeOKClick.
                this.DialogHost.CancelButton.Hidden = true;
                this.DialogHost.OKButton.Title = UIResources.butClose;
            }

            // add controls
            this.clearHistoryButton.Title = UIResources.butClearHistory;
            this.clearHistoryButton.BezelStyle = NSBezelStyle.Rounded;
            // Needs both a connection and its metadata. After confirmation it clears, saves to the
            // current data source, stops observing the old models, then reloads from the
            // connection's metadata so the table matches what was saved.
            this.clearHistoryButton.Activated += (o, e) =>
            {

                if (this.Connection == null)
                {
                    return;
                }

                if (this.Connection.MetaInformation == null)
                {
                    return;
                }

                if (Kernel.UIService.ShowConfirmationMessage(MsgResources.ClearPasswordHistory, false, System.Windows.Forms.MessageBoxIcon.Question))
                {
                    this.Connection.ClearPasswordHistory();
                    Kernel.ConnectionService.SaveConnection(Kernel.ConnectionService.DataSource, this.Connection, null, ConnectionDataSourceDestination.Current);
                    this.UnloadPasswordHistory();

                    this.LoadPasswordHistory(this.Connection.MetaInformation.PasswordHistory);
                    historyCleared = true;
                }
            };

            this.copyUserNameButton.Title = UIResources.mnuClipboardUserName;
            this.copyUserNameButton.BezelStyle = NSBezelStyle.Rounded;
            this.copyUserNameButton.Activated += (o, e) =>
            {
                ActionManager.CopyUserName(this.Connection, this.prompt);
            };


            // content
            if (this.Connection != null)
            {
                if (this.Connection.MetaInformation != null)
                {
                    this.LoadPasswordHistory(this.Connection.MetaInformation.PasswordHistory);
                }
            }
        }

        /// <summary>
        /// Setting IsRevealed to false fires the observer for each model, but
        /// OnPasswordHistoryModelChanged logs only when the value is true, so hiding entries writes
        /// no log lines.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            this.PasswordHistoryModels.ForEach(x => x.IsRevealed = false);

            if (historyCleared)
            {
                Kernel.UIService.RefreshView();
            }

            return base.OnBeforeOKClick();
        }

        /// <summary>
        /// Unloading here removes the observers that LoadPasswordHistory added.
        /// </summary>
        public override void OnClose()
        {
            base.OnClose();
            this.UnloadPasswordHistory();
        }
        #endregion

        #region Log

        private void LogConnectionViewed(string message)
        {
            LogManager.LogConnectionViewed(Connection, message, prompt, ConnectionLogMessage.PasswordHistoryWasRevealed);
        }
        #endregion

        #region Controller content

        /// <summary>
        /// Observers are added to every model in the arranged objects, not just the new ones, so
        /// calling this twice without UnloadPasswordHistory in between would observe earlier models
        /// a second time; the clear handler unloads first for this reason.
        /// </summary>
        private void LoadPasswordHistory(PasswordHistory[] passwordHistory)
        {
            this.acPasswordHistory.AddRange(passwordHistory.Select(history => new PasswordHistoryModel(history)));

            this.PasswordHistoryModels.ForEach(model => this.ObservingHandler.StartObserving(model, "IsRevealed", NSKeyValueObservingOptions.New | NSKeyValueObservingOptions.Old, this.OnPasswordHistoryModelChanged));
        }

        /// <summary>
        /// Observers are removed before Clear because afterwards PasswordHistoryModels is empty and
        /// the observed models could no longer be reached.
        /// </summary>
        private void UnloadPasswordHistory()
        {
            this.PasswordHistoryModels.ForEach(model => this.ObservingHandler.StopObserving(model, "IsRevealed", this.OnPasswordHistoryModelChanged));

            this.acPasswordHistory.Clear();
        }

        /// <summary>
        /// Runs on every IsRevealed change; it decides from the model's current value, so only a
        /// reveal is logged and hiding is ignored.
        /// </summary>
        private void OnPasswordHistoryModelChanged(string keyPath, NSObject observedObject, NSDictionary change)
        {
            var model = observedObject as PasswordHistoryModel;

            if (model == null)
            {
                return;
            }

            if (model.IsRevealed)
            {
                this.LogConnectionViewed(MsgResources.PasswordHistoryWasRevealed);
            }
        }
        #endregion

        #region NSTableViewDelegates

        private class ModifiedCustomNSTableViewDelegate : NSTableViewDelegate
        {
            private readonly PasswordHistoryViewController controller;
            /// <summary>
            /// Row views can be added again for the same cell, so the same button may come through
            /// more than once; Add returns false for a button already seen, so its handler is
            /// attached once and a click copies and notifies only once.
            /// </summary>
            private readonly HashSet<NSButton> handledButtons = new HashSet<NSButton>();

            public ModifiedCustomNSTableViewDelegate(PasswordHistoryViewController controller)
            {
                this.controller = controller;
            }

            public override void DidAddRowView(NSTableView tableView, NSTableRowView rowView, nint row)
            {
                // Relies on the nib layout: the sixth subview of the row is the cell whose first
                // subview is the copy button. Rows with fewer subviews are skipped without error.
                if (rowView == null || rowView.Subviews == null || rowView.Subviews.Length < 6)
                {
                    return;
                }

                var cellView = rowView.Subviews[5];
                if (cellView == null || cellView.Subviews == null || cellView.Subviews.Length < 1)
                {
                    return;
                }

                var button = cellView.Subviews[0] as NSButton;
                if (button == null || !this.handledButtons.Add(button))
                {
                    return;
                }

                // The row's entry is looked up from the button's cell ObjectValue at click time,
                // not captured here, so the button copies whatever entry its row shows when
                // clicked.
                button.Activated += (o, args) =>
                {
                    var button2 = o as NSButton;

                    if (button2 == null)
                    {
                        return;
                    }

                    var tableCellView = button2.Superview as NSTableCellView;

                    if (tableCellView == null)
                    {
                        return;
                    }

                    var passwordHistory = tableCellView.ObjectValue as PasswordHistoryModel;

                    if (passwordHistory == null)
                    {
                        return;
                    }

                    // The copy is recorded and the notification shown only when copying succeeds.
                    if (ClipboardManager.CopySecure(passwordHistory.Password, false))
                    {
                        DataEntryConnectionTypeManager.TouchCopyPassword(this.controller.Connection, this.controller.prompt, string.Empty);
                        Kernel.UserNotificationService.ShowStatusToolTip(MsgResources.ClipboardNotification, MsgResources.PasswordWasCopiedInTheClipboard, ImageResources.RibbonCopyPasswordLarge);
                    }
                };
            }
        }
        #endregion
    }
}
