/*
 * Drives the notifications list window. It copies the current engine's notifications into
 * UserNotificationsModel wrappers and hands them to an array controller that feeds the table. It
 * also exposes KVO flags that enable or disable the action bar buttons. Each action handler
 * (delete, delete all, mark read or unread, mark all read, view details) sets disableRefresh and
 * changes the data source. It then clears the flag and refreshes in a finally block, so refresh
 * events raised during the change don't rebuild the list midway. Refreshes also come from
 * NotificationsManager and DataSourceManager events, which are subscribed in AwakeFromNib and
 * removed in Release.
 */
using AppKit;
using Client.Controls;
using Client.ViewControllers;
using Client.Views;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.GraphicsDisplay;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Enums;
using Client.ViewModels.Models;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Source.Managers;
using Foundation;
using ObjCRuntime;
using System;
using System.Collections.Generic;
using System.Linq;
using NotificationStatus = Daldevel.RemoteDesktopManager.Notifications.Enums.NotificationStatus;

namespace Client
{
    [Register("NotificationsListWindowController")]
    public partial class NotificationsListWindowController : BaseWindowController, INSMenuDelegate
    {
        /// <summary>
        /// While true, RefreshData returns at once. The handlers set it around data-source writes
        /// and clear it in finally before refreshing themselves.
        /// </summary>
        private bool disableRefresh = false;
        private bool isOneSelected = false;
        private bool isRead = false;
        private string totalNotifications = null;
        private bool isMoreThenZero = false;
        private bool isAllRead = true;
        /// <summary>
        /// Snapshot of Engine.Context.Notifications taken by RefreshData. Its count feeds the total
        /// label, the delete-all confirmation text and isAllRead.
        /// </summary>
        private readonly List<UserNotificationViewModel> list = new List<UserNotificationViewModel>();

#region Constructors
        // Called when created from unmanaged code
        public NotificationsListWindowController(IntPtr handle) : base(handle)
        {
        }

	    // Called when created directly from a XIB file
	    [Export("initWithCoder:")]
	    public NotificationsListWindowController(NSCoder coder) : base(coder)
	    {
	    }

        public NotificationsListWindowController(ConnectionEngine engine) : base(engine, "NotificationsListWindow")
        {
        }

#endregion

        /// <summary>
        /// Casts the base window, so an InvalidCastException follows if the window is of another
        /// type.
        /// </summary>
        public new NotificationsListWindow Window => (NotificationsListWindow)base.Window;

        [Outlet]
        private NSArrayController acNotifications { get; set; }

        [Outlet]
        private ActionBar actionBar { get; set; }

        [Outlet]
        private NSTableView tvNotifications { get; set; }

        /// <summary>
        /// Bound through a negating transformer to the mark-all-as-read button. That button is
        /// enabled only while some notification is unread and, through enabled2, a row is selected.
        /// </summary>
        [Export("isAllRead")]
        private bool IsAllRead
        {
            get => this.isAllRead;
            set
            {
                this.WillChangeValue("isAllRead");
                this.isAllRead = value;
                this.DidChangeValue("isAllRead");
            }
        }

        /// <summary>
        /// Feeds the enabled2 binding of three buttons and the enabled binding of delete-selected.
        /// AppKit combines enabled and enabled2 with AND, so those buttons need a selection as well
        /// as their own condition.
        /// </summary>
        [Export("isOneSelected")]
        private bool IsOneSelected
        {
            get => this.isOneSelected;
            set
            {
                WillChangeValue("isOneSelected");
                isOneSelected = value;
                DidChangeValue("isOneSelected");
            }
        }

        /// <summary>
        /// Mirrors the selected row's status. Mark-as-unread is enabled when this is true, and
        /// mark-as-read, through a negating transformer, when it is false.
        /// </summary>
        [Export("isRead")]
        private bool IsRead
        {
            get => this.isRead;
            set
            {
                WillChangeValue("isRead");
                isRead = value;
                DidChangeValue("isRead");
            }
        }

        /// <summary>
        /// Rebuilt on every refresh as the count, a space and the count label resource, for example
        /// "3 " followed by that label for three entries.
        /// </summary>
        [Export("totalNotifications")]
        private string TotalNotifications
        {
            get => this.totalNotifications;
            set
            {
                this.WillChangeValue("totalNotifications");
                this.totalNotifications = value;
                this.DidChangeValue("totalNotifications");
            }
        }

        /// <summary>
        /// True when the list holds at least one entry; this flag alone enables the delete-all
        /// button.
        /// </summary>
        [Export("isMoreThenZero")]
        private bool IsMoreThenZero
        {
            get => this.isMoreThenZero;
            set
            {
                WillChangeValue("isMoreThenZero");
                isMoreThenZero = value;
                DidChangeValue("isMoreThenZero");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // These three subscriptions are undone in Release. Otherwise the static events would
            // keep calling into this controller after it is released.
            this.tvNotifications.DoubleClick += this.tvNotifications_DoubleClick;
            NotificationsManager.NotificationsListChanged += this.NotificationsManagerOnNotificationsListChanged;
            DataSourceManager.DataSourceChanged += this.dataSourceManager_DataSourceChanged;

            // With empty selection disallowed, the table keeps a row selected whenever rows exist.
            this.tvNotifications.AllowsEmptySelection = false;
            // The same four keys, all ascending, go on both the controller and the table.
            // sortableTime comes first and puts the newest entries on top; date, title and the
            // level name exported as status then break ties.
            this.acNotifications.SortDescriptors = new NSObject[] { new NSSortDescriptor("sortableTime", true),
                                                                 new NSSortDescriptor("date", true),
                                                                 new NSSortDescriptor("title", true),
                                                                 new NSSortDescriptor("status", true) };
            this.tvNotifications.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("sortableTime", true),
                                                                        new NSSortDescriptor("date", true),
                                                                        new NSSortDescriptor("title", true),
                                                                        new NSSortDescriptor("status", true) };

            // Each button's enabled state comes only from bindings to the KVO flags above; their
            // comments give the resulting conditions.
            var btnMarkAllAsRead = this.actionBar.AddActionButton(this.MarkAllAsReadClicked, Resources.DoubleCheckTemplate, UIResources.lblMarkAllAsRead);
            btnMarkAllAsRead.Bind(new NSString("enabled"), this, "isAllRead", new BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            btnMarkAllAsRead.Bind(new NSString("enabled2"), this, "isOneSelected", null);

            var btnClearAll = this.actionBar.AddActionButton(this.ClearAllNotifications, Resources.CleanUpTemplate, UIResources.lblDeleteAll);
            btnClearAll.Bind(new NSString("enabled"), this, "isMoreThenZero", null);

            var btnMarkAsUnread = this.actionBar.AddActionButton(this.MarkAsUnreadClicked, Resources.NotificationTemplate, UIResources.lblMarkAsUnread);
            btnMarkAsUnread.Bind(new NSString("enabled"), this, "isRead", null);
            btnMarkAsUnread.Bind(new NSString("enabled2"), this, "isOneSelected", null);

            var btnMarkAsRead = this.actionBar.AddActionButton(this.MarkAsReadClicked, Resources.ApprovedTemplate, UIResources.lblMarkAsRead);
            btnMarkAsRead.Bind(new NSString("enabled"), this, "isRead", new BindingOptions() { ValueTransformerName = AppkitConstants.NSNegateBooleanTransformerName });
            btnMarkAsRead.Bind(new NSString("enabled2"), this, "isOneSelected", null);

            var btnClearSelectedAll = this.actionBar.AddActionButton(this.ClearSelectedNotification, Resources.DeleteTemplate, UIResources.lblDeleteNotification);
            btnClearSelectedAll.Bind(new NSString("enabled"), this, "isOneSelected", null);

            // The Initial option makes OnTableViewSelectionChanged run once right away, so the
            // flags match the selection before the first refresh.
            this.ObservingHandler.StartObserving(this.acNotifications, "selectionIndexes", NSKeyValueObservingOptions.Initial, this.OnTableViewSelectionChanged);
            this.RefreshData();
        }

        public override bool Release()
        {
            // When the base declines to release, the handlers stay attached and false is passed
            // back to the caller.
            if (!base.Release())
                return false;

            this.tvNotifications.DoubleClick -= this.tvNotifications_DoubleClick;
            NotificationsManager.NotificationsListChanged -= this.NotificationsManagerOnNotificationsListChanged;
            DataSourceManager.DataSourceChanged -= this.dataSourceManager_DataSourceChanged;

            return true;
        }

        private void ClearSelectedNotification(object sender, EventArgs eventArgs)
        {
            // Nothing happens unless the engine is ready or offline, and nothing is deleted until
            // the user confirms.
            if (!this.Engine.IsReadyOrOffline)
                return;

            if (!UIManager.ShowConfirmationMessage(MsgResources.DoYouReallyWantToDeleteTheSelectedItem))
                return;

            // Refresh is held off during the delete. The finally block re-enables it and asks
            // NotificationsManager to refresh the engine, even when the delete throws.
            this.disableRefresh = true;
            try
            {
                // test selection is valid
                if (this.acNotifications.SelectedObjects[0] is UserNotificationsModel userModel)
                    this.Engine.DataSource.Notifications.ClearNotification(userModel.Notification.RelationId);
            }
            finally
            {
                this.disableRefresh = false;
                NotificationsManager.Refresh(this.Engine);
            }
        }

        private void ClearAllNotifications(object sender, EventArgs eventArgs)
        {
            if (!this.Engine.IsReadyOrOffline)
                return;

            // The prompt shows the count from the last refresh held in list, while the loop below
            // walks the objects currently arranged in the array controller.
            if (!UIManager.ShowConfirmationMessage(string.Format(MsgResources.DoYouReallyWantToDeleteXEntries, this.list.Count)))
                return;

            this.disableRefresh = true;
            try
            {
                // Entries are cleared one at a time by their RelationId.
                foreach (UserNotificationsModel userModel in this.acNotifications.ArrangedObjects())
                    this.Engine.DataSource.Notifications.ClearNotification(userModel.Notification.RelationId);
            }
            finally
            {
                // As with single delete, the flag is cleared and NotificationsManager.Refresh runs
                // here even if a delete throws partway. Entries cleared before the throw stay
                // cleared.
                this.disableRefresh = false;
                NotificationsManager.Refresh(this.Engine);
            }
        }

        private void MarkAllAsReadClicked(object sender, EventArgs eventArgs)
        {
            // Unlike the delete handlers, the engine check sits inside try. An engine that is not
            // ready still passes through finally and triggers a refresh.
            this.disableRefresh = true;
            try
            {
                if (!this.Engine.IsReadyOrOffline)
                    return;

                this.Engine.DataSource.Notifications.MarkAllNotificationsAsRead();
            }
            finally
            {
                this.disableRefresh = false;
                NotificationsManager.Refresh(this.Engine);
            }
        }

        private void MarkAsUnreadClicked(object sender, EventArgs eventArgs)
        {
            // With nothing selected there is no entry to change.
            if (this.acNotifications.SelectedObjects.Length == 0)
                return;

            // avoid changing its status if it is already Unread
            if (this.acNotifications.SelectedObjects[0] is UserNotificationsModel selectedModel && selectedModel.Notification.Status == NotificationStatus.Unread)
                return;

            // UpdateUserNotificationStatus reads the selection again and applies the status to its
            // first selected object.
            this.UpdateUserNotificationStatus(NotificationStatus.Unread);
        }

        private void MarkAsReadClicked(object sender, EventArgs eventArgs)
        {
            // Same steps as MarkAsUnreadClicked, with Read as the target status.
            if (this.acNotifications.SelectedObjects.Length == 0)
                return;

            // avoid changing its status if it is already read
            if (this.acNotifications.SelectedObjects[0] is UserNotificationsModel selectedModel && selectedModel.Notification.Status == NotificationStatus.Read)
                return;

            this.UpdateUserNotificationStatus(NotificationStatus.Read);
        }

        private void UpdateUserNotificationStatus(NotificationStatus status)
        {
            // The flag is raised before the engine check, so the early return still runs finally.
            // That block calls RefreshData directly rather than NotificationsManager.Refresh.
            this.disableRefresh = true;
            try
            {
                if (!this.Engine.IsReadyOrOffline)
                    return;

                // test selection is valid
                if (this.acNotifications.SelectedObjects[0] is UserNotificationsModel selectedModel)
                {
                    // The wrapped view model's status is changed first, and that same object is
                    // then handed to the data source.
                    selectedModel.Notification.Status = status;
                    this.Engine.DataSource.Notifications.UpdateUserNotification(selectedModel.Notification);
                }
            }
            finally
            {
                this.disableRefresh = false;
                this.RefreshData();
            }
        }

        [Export("menu:willHighlightItem:")]
        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }

        /// <summary>
        /// Before the context menu shows, the right-clicked row becomes the selection, so the
        /// selection-based menu actions act on that row.
        /// </summary>
        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            this.ChangeToClickedNotification();
        }

        private void ChangeToClickedNotification()
        {
            // ClickedRow is -1 when the click hit no row. ElementAtOrDefault then yields null, and
            // the method returns without touching the selection.
            var notificationClicked = (this.acNotifications.ArrangedObjects().ElementAtOrDefault((int)this.tvNotifications.ClickedRow) as UserNotificationsModel);
            var id = notificationClicked?.Notification?.Id;

            if (id == null)
                return;

            // The arranged objects are searched for the first entry with the clicked id, and its
            // index becomes the controller's selection index.
            var content = this.acNotifications.ArrangedObjects();
            for (var i = 0; i < content.Length; i++)
            {
                if (content[i] is UserNotificationsModel userNotification && userNotification.Notification?.Id == id)
                {
                    this.acNotifications.SelectionIndex = (ulong)i;
                    break;
                }
            }

            // Reached only when a clicked entry was found; it enables the selection-dependent
            // buttons.
            this.IsOneSelected = true;
        }

        private void dataSourceManager_DataSourceChanged(object sender, EventArgs e)
        {
            this.RefreshData();
        }

        private void NotificationsManagerOnNotificationsListChanged(ConnectionEngine engine)
        {
            // Hands RefreshData to ThreadManager.Invoke instead of calling it in place, unlike the
            // data-source handler above.
            ThreadManager.Invoke(RefreshData, false, false);
        }

        private void OnTableViewSelectionChanged()
        {
            // IsRead changes only when an entry is selected. With none selected it keeps its
            // previous value, while IsOneSelected drops to false because SelectedRow is -1.
            if (this.acNotifications.SelectedObjects.FirstOrDefault() is UserNotificationsModel notification)
            {
                this.IsRead = notification.Notification.Status == NotificationStatus.Read;
            }

            this.IsOneSelected = this.tvNotifications.SelectedRow >= 0;
        }

        private void tvNotifications_DoubleClick(object sender, EventArgs e)
        {
            this.View();
        }

        private void View()
        {
            // Refresh is held off while the details sheet runs and happens once after it returns,
            // even if the sheet throws.
            this.disableRefresh = true;
            try
            {
                if (this.acNotifications.SelectedObjects.FirstOrDefault() is UserNotificationsModel selectedModel)
                {
                    var detailsController = new NotificationsDetailsViewController(this.Engine, selectedModel.Notification);
                    try
                    {
                        DialogHelper.RunSheetForController(detailsController, true);
                    }
                    finally
                    {
                        // The details controller is released in finally whether or not running the
                        // sheet throws.
                        detailsController.Release();
                    }
                }
            }
            finally
            {
                this.disableRefresh = false;
                this.RefreshData();
            }
        }

        public void RefreshData()
        {
            if (this.disableRefresh)
                return;

            // When the current UI engine differs from this controller's engine, the engine is
            // switched first so the list below is read from it.
            var engine = EngineCurrencyManager.CurrentUIEngine;
            if (this.Engine != engine)
            {
                this.LoadEngine(engine);
            }

            // The selection index is saved before Content is replaced and reapplied afterwards.
            // This keeps the row position, not the same notification, if entries shift.
            var selectedIndex = this.acNotifications.SelectionIndex;

            // IsAllRead is held true while the list is rebuilt and recomputed at the end. With no
            // entries All returns true, so the mark-all button stays disabled.
            this.IsAllRead = true;
            this.list.Clear();
            this.list.AddRange(this.Engine.Context.Notifications);

            this.TotalNotifications = $"{list.Count} {UIResources.lblNotificationCount}";
            this.IsMoreThenZero = list.Count > 0;

            NSMutableArray data = new NSMutableArray();
            foreach (UserNotificationViewModel notification in this.list)
            {
                UserNotificationsModel u = new UserNotificationsModel(notification);
                data.Add(u);
            }

            this.acNotifications.Content = data;
            this.acNotifications.SelectionIndex = selectedIndex;
            this.IsAllRead = list.All(notifications => notifications.Status == NotificationStatus.Read);
        }

        /// <summary>
        /// The menu actions forward their sender with empty event args to the same handlers the
        /// action bar uses, so both paths go through the same checks.
        /// </summary>
        [Action("mnuClear_Click:")]
        private void mnuClear_Click(NSObject sender)
        {
            this.ClearSelectedNotification(sender, EventArgs.Empty);
        }

        [Action("mnuClearAll_Click:")]
        private void mnuClearAll_Click(NSObject sender)
        {
            this.ClearAllNotifications(sender, EventArgs.Empty);
        }

        [Action("mnuMarkAllAsRead_Click:")]
        private void mnuMarkAllAsRead_Click(NSObject sender)
        {
            this.MarkAllAsReadClicked(sender, EventArgs.Empty);
        }

        [Action("mnuMarkAsRead_Click:")]
        private void mnuMarkAsRead_Click(NSObject sender)
        {
            this.MarkAsReadClicked(sender, EventArgs.Empty);
        }

        [Action("mnuMarkAsUnread_Click:")]
        private void mnuMarkAsUnread_Click(NSObject sender)
        {
            this.MarkAsUnreadClicked(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Each outlet is disposed and set to null; the null checks make a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.acNotifications != null)
            {
                this.acNotifications.Dispose();
                this.acNotifications = null;
            }

            if (this.actionBar != null)
            {
                this.actionBar.Dispose();
                this.actionBar = null;
            }

            if (this.tvNotifications != null)
            {
                this.tvNotifications.Dispose();
                this.tvNotifications = null;
            }
        }

        public partial class UserNotificationsModel : NSObject
        {
            /// <summary>
            /// Wraps one UserNotificationViewModel for the table, whose bindings and sort
            /// descriptors read the exported keys below.
            /// </summary>
            public UserNotificationsModel(UserNotificationViewModel notification)
            {
                this.Notification = notification;
            }

            /// <summary>
            /// For the type and then the subtype, looks up a static BusinessResources property of
            /// that name and falls back to the raw text. For example, a localized type and an
            /// unmatched subtype give the localized type, " / ", then the subtype.
            /// </summary>
            [Export("categories")]
            public string Categories => string.Join(" / ", this.CategoriesString.Select(c =>
            {
                var prop = typeof(BusinessResources).GetProperty(c);
                return prop != null ? (string)prop.GetValue(null, null) : c;
            }));

            public string[] CategoriesString => [this.Notification.Type, this.Notification.Subtype];

            /// <summary>
            /// Information is blue, Warning orange and Error red. Any other level, including Debug
            /// and Fatal, falls to white.
            /// </summary>
            [Export("colorStatus")]
            public NSColor ColorStatus => this.Notification.Level switch
            {
                LogEventLevel.Information => NSColor.SystemBlue,
                LogEventLevel.Warning => NSColor.Orange,
                LogEventLevel.Error => NSColor.Red,
                _ => NSColor.White
            };

            [Export("date")]
            public string Date => this.Notification.Date.ToShortDateString();

            [Export("detail")]
            public string Detail
            {
                get
                {
                    // A null or empty field collection yields an empty string.
                    if (this.Notification.Fields == null || !this.Notification.Fields.Any())
                        return string.Empty;

                    var separator = ", ";
                    // Only fields whose type name contains "String", ignoring case, are kept. Each
                    // becomes its UIResources name, or the raw name when none exists, then a colon
                    // and the value. For example, field Host with value srv1 and no resource gives
                    // "Host: srv1".
                    string[] fields = this.Notification.Fields
                        .Where(f => f.Type.Contains("String", StringComparison.OrdinalIgnoreCase))
                        .Select(f => $"{UIResources.ResourceManager.GetString(f.Name) ?? f.Name}: {f.Value}").ToArray();

                    var detail = string.Join(separator, fields);
                    return detail;
                }
            }

            [Export("id")]
            public Guid Id => this.Notification.Id;

            public ImagePaletteType LevelImagePalette
            {
                get
                {
                    // Compares the Level text with enum member names. Information and Debug share
                    // the info icon, Error and Fatal share the error icon, and any other text gets
                    // Standard.
                    if (this.Level == LogEventLevel.Information.ToString() || this.Level == LogEventLevel.Debug.ToString())
                    {
                        return ImagePaletteType.IconInfo;
                    }
                    else if (this.Level == LogEventLevel.Warning.ToString())
                    {
                        return ImagePaletteType.IconWarning;
                    }
                    else if (this.Level == LogEventLevel.Error.ToString() || this.Level == LogEventLevel.Fatal.ToString())
                    {
                        return ImagePaletteType.IconError;
                    }

                    return ImagePaletteType.Standard;
                }
            }

            [Export("levelSvg")]
            public NSImage LevelSvg => ImageResources.GetSvgSmallImage("Dot", this.LevelImagePalette);

            public UserNotificationViewModel Notification { get; private set; }

            [Export("sortableTime")]
            public double SortableTime
            {
                get
                {
                    // Gives the hours from the start of today back to the notification, so newer
                    // entries get smaller values. 18:00 yesterday gives 6 and 10:00 today gives
                    // -10, so an ascending sort lists the latter first.
                    var today = DateTime.Today;
                    var notificationDate = this.Notification.Date;
                    var hours = today - notificationDate;
                    return hours.TotalHours;
                }
            }

            /// <summary>
            /// Despite its key, this exports the level name, not the read status; the last sort
            /// descriptor uses it.
            /// </summary>
            [Export("status")]
            public string Status => this.Notification.Level.ToString();

            [Export("statusSvg")]
            public NSImage StatusSvg => ImageResources.GetSvgSmallImage(this.StatusSvgImage, ImagePaletteType.SmallIcon);

            /// <summary>
            /// Unread and any other unexpected status share the badge icon; only Read shows the
            /// accept icon.
            /// </summary>
            public string StatusSvgImage => this.Notification.Status switch
            {
                NotificationStatus.Unread => "NotificationBadgeMono",
                NotificationStatus.Read => "Accept",
                _ => "NotificationBadgeMono"
            };

            [Export("time")]
            public string Time => FormatManager.ToAgoString(this.Notification.Date, true);

            /// <summary>
            /// The notification's Title serves as a key into BusinessResources, and the string
            /// found there is what the table shows.
            /// </summary>
            [Export("title")]
            public string Title => BusinessResources.ResourceManager.GetString(this.Notification?.Title ?? string.Empty);
        }
    }
}
