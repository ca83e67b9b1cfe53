/*
 * Shows the current notifications in a table fed by an array controller, and drives that table's
 * context menu. RefreshData rebuilds the list from NotificationManager for the UI engine. It runs
 * on load, on data source changes, and from the refresh and exclude actions. Before the menu
 * opens, MenuWillOpen settles which rows the menu applies to and sets the exported can* flags that
 * the menu bindings read. View and SelectInNavigationPane suppress refreshes while they run,
 * through the shared disableRefresh flag.
 */
using System;
using System.Collections.Generic;
using AppKit;
using Foundation;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;

namespace Client
{
    [Register("ActionsCenterWindowController")]
    public class ActionsCenterWindowController : BaseWindowController, INSMenuDelegate
    {
        /// <summary>
        /// Backing fields for the exported flags below; change them only through the properties so
        /// observers get notified.
        /// </summary>
        private bool canEdit;
        private bool canExclude;
        private bool canIgnore;
        private bool canSelectInNavigationPane;
        private bool canView;
        /// <summary>
        /// Set while View or SelectInNavigationPane runs; RefreshData returns early while it is
        /// true.
        /// </summary>
        private bool disableRefresh;

        /// <summary>
        /// The notification count followed by the lblNotificationCount label, built by RefreshData
        /// and shown through the totalNotifications binding.
        /// </summary>
        private string totalNotifications;

        public ActionsCenterWindowController(ObjCRuntime.NativeHandle handle) : base(handle) { }
        [Export("initWithCoder:")]
        public ActionsCenterWindowController(NSCoder coder) : base(coder) { }

        public ActionsCenterWindowController(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine) : base(engine, "ActionsCenterWindow") { }

        public new ActionsCenterWindow Window => (ActionsCenterWindow)base.Window;

        /// <summary>
        /// Exported under the key the menu bindings use; the Will/Did calls raise key-value change
        /// notices so a bound item re-reads the value. The other can* properties and
        /// TotalNotifications follow the same pattern.
        /// </summary>
        [Export("canEdit")]
        private bool CanEdit
        {
            get { return this.canEdit; }
            set
            {
                this.WillChangeValue("canEdit");
                this.canEdit = value;
                this.DidChangeValue("canEdit");
            }
        }

        [Export("canExclude")]
        private bool CanExclude
        {
            get { return this.canExclude; }
            set
            {
                this.WillChangeValue("canExclude");
                this.canExclude = value;
                this.DidChangeValue("canExclude");
            }
        }

        [Export("canIgnore")]
        private bool CanIgnore
        {
            get { return this.canIgnore; }
            set
            {
                this.WillChangeValue("canIgnore");
                this.canIgnore = value;
                this.DidChangeValue("canIgnore");
            }
        }

        [Export("canSelectInNavigationPane")]
        private bool CanSelectInNavigationPane
        {
            get { return this.canSelectInNavigationPane; }
            set
            {
                this.WillChangeValue("canSelectInNavigationPane");
                this.canSelectInNavigationPane = value;
                this.DidChangeValue("canSelectInNavigationPane");
            }
        }

        [Export("canView")]
        private bool CanView
        {
            get { return this.canView; }
            set
            {
                this.WillChangeValue("canView");
                this.canView = value;
                this.DidChangeValue("canView");
            }
        }

        /// <summary>
        /// ClickedRow is -1 when the menu wasn't opened on a row, so the range check also rejects
        /// that case.
        /// </summary>
        private bool HasClickedRow
        {
            get { return tvNotifications.ClickedRow >= 0 && tvNotifications.ClickedRow < tvNotifications.RowCount; }
        }

        /// <summary>
        /// The first selected row's notification, or null when the list or the selection is empty
        /// or the row isn't a NotificationInfoModel. With several rows selected, only the first
        /// counts.
        /// </summary>
        private NotificationInfo SelectedNotification
        {
            get
            {
                if (acNotifications.ArrangedObjects().Length == 0 || acNotifications.SelectedObjects.Length == 0)
                {
                    return null;
                }

                NotificationInfoModel notification = acNotifications.SelectedObjects[0] as NotificationInfoModel;

                return notification?.NotificationInfo;
            }
        }

        [Export("totalNotifications")]
        private string TotalNotifications
        {
            get { return this.totalNotifications; }
            set
            {
                this.WillChangeValue("totalNotifications");
                this.totalNotifications = value;
                this.DidChangeValue("totalNotifications");
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.tvNotifications.DoubleClick += this.tvNotifications_DoubleClick;

            // Removed again in Release; the static DataSourceChanged event would otherwise keep
            // calling RefreshData on this controller after it is released.
            DataSourceManager.DataSourceChanged += this.dataSourceManager_DataSourceChanged;

            // The controller and the table both sort ascending by formatedDays, so the row order
            // and the column header agree from the start.
            this.acNotifications.SortDescriptors = new Foundation.NSSortDescriptor[] { new Foundation.NSSortDescriptor("formatedDays", true) };
            this.tvNotifications.SortDescriptors = new Foundation.NSSortDescriptor[] { new Foundation.NSSortDescriptor("formatedDays", true) };

            // Fills the list once the outlets are connected.
            this.RefreshData();
        }

        [Export("menu:willHighlightItem:")]
        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }

        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            Foundation.NSIndexSet nsi = null;

            // Measured before the selection is changed below, so it reflects what the user had
            // selected.
            var isMultiSelection = acNotifications.SelectedObjects.Length > 1;

            // With several rows selected, or with no clicked row, the menu acts on the current
            // selection; otherwise it selects the clicked row alone. Example: with row 2 selected,
            // a right-click on row 5 selects row 5, while with rows 2 and 3 selected, a
            // right-click on row 5 keeps rows 2 and 3.
            if (acNotifications.SelectedObjects != null && (isMultiSelection || !HasClickedRow))
            {
                nsi = acNotifications.SelectionIndexes;
            }
            else if (HasClickedRow)
            {
                nsi = new Foundation.NSIndexSet(tvNotifications.ClickedRow);
            }

            if (nsi != null)
                tvNotifications.SelectRows(nsi, false);

            NotificationInfoDescriptor notificationInfoDescriptor = NotificationManager.FindDescriptor(SelectedNotification);

            // The flags read SelectedNotification after the selection change, so they describe the
            // row the menu acts on. With several rows selected, only CanExclude can be true,
            // because exclusion works on every selected row.
            CanEdit = NotificationManager.CanEdit(SelectedNotification, Engine) && !isMultiSelection;
            // Viewing also needs a notification that isn't about the data source itself, and a
            // license notification also needs permission to show licenses.
            CanView = SelectedNotification != null && !isMultiSelection && notificationInfoDescriptor.CanView && (!SelectedNotification.IsDataSource) && (string.IsNullOrEmpty(SelectedNotification.LicenseID) || LicenseManager.CanShowLicenses(Engine));
            CanExclude = SelectedNotification != null;
            CanSelectInNavigationPane = SelectedNotification != null && notificationInfoDescriptor.CanSelect && !isMultiSelection;
            CanIgnore = notificationInfoDescriptor != null && notificationInfoDescriptor.CanIgnore && !isMultiSelection;
        }

        public void RefreshData()
        {
            if (this.disableRefresh)
            {
                return;
            }

            NSMutableArray notificationItems = new NSMutableArray();

            // Loads the engine currently active in the UI, so Engine follows the active data
            // source before the manager is refreshed with it.
            LoadEngine(EngineCurrencyManager.CurrentUIEngine);

            NotificationManager.Refresh(this.Engine);

            foreach (NotificationInfo notification in NotificationManager.List)
            {
                // Wraps each notification in a model that exposes the keys the table binds to.
                notificationItems.Add(new ActionCenterNotificationsModel(this.Engine, notification));
            }

            TotalNotifications = $"{notificationItems.Count} {UIResources.lblNotificationCount}";

            // Replacing Content swaps the whole list at once.
            acNotifications.Content = notificationItems;
        }

        public override bool Release()
        {
            // Unsubscribes only when the base release succeeds; a false result leaves the handlers
            // attached and is passed on.
            if (!base.Release())
            {
                return false;
            }

            this.tvNotifications.DoubleClick -= this.tvNotifications_DoubleClick;
            DataSourceManager.DataSourceChanged -= this.dataSourceManager_DataSourceChanged;

            return true;
        }

        private void dataSourceManager_DataSourceChanged(object sender, EventArgs e)
        {
            this.RefreshData();
        }

        private void SelectInNavigationPane()
        {
            // While the flag is set, any RefreshData call made meanwhile, such as one from
            // DataSourceChanged, returns without rebuilding the list. The finally block clears the
            // flag on every exit, including the early return on null.
            disableRefresh = true;

            try
            {
                if (SelectedNotification == null)
                {
                    return;
                }

                NotificationManager.SelectInNavigationPane(SelectedNotification);
            }
            finally
            {
                disableRefresh = false;
            }
        }

        private void tvNotifications_DoubleClick(object sender, EventArgs e)
        {
            View();
        }

        private void View()
        {
            // The same guard as SelectInNavigationPane, around NotificationManager.View;
            // double-clicks and the View menu item both end here.
            disableRefresh = true;

            try
            {
                if (SelectedNotification == null)
                {
                    return;
                }

                NotificationManager.View(SelectedNotification);
            }
            finally
            {
                disableRefresh = false;
            }
        }

        #region Outlets

        [Outlet]
        private NSArrayController acNotifications { get; set; }

        [Outlet]
        private NSTableView tvNotifications { get; set; }

        /// <summary>
        /// Disposes the native outlet wrappers and clears them, so a second call finds null and
        /// does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acNotifications != null)
            {
                acNotifications.Dispose();
                acNotifications = null;
            }

            if (tvNotifications != null)
            {
                tvNotifications.Dispose();
                tvNotifications = null;
            }
        }

        #endregion

        #region Actions

        [Action("mnuEdit_Click:")]
        private void mnuEdit_Click(NSObject sender)
        {
            if (SelectedNotification == null)
            {
                return;
            }

            // Edits against the engine currently active in the UI, the same one RefreshData loads.
            var currentEngine = EngineCurrencyManager.CurrentUIEngine;

            NotificationManager.Edit(SelectedNotification, currentEngine);
        }

        [Action("mnuExclude_Click:")]
        private void mnuExclude_Click(NSObject sender)
        {
            if (acNotifications.SelectedObjects.Length == 0)
                return;

            foreach (var selectedObj in acNotifications.SelectedObjects)
            {
                // Selected objects that aren't notification models are skipped.
                if (!(selectedObj is NotificationInfoModel notification))
                    continue;

                var info = notification.NotificationInfo;
                var con = info.Connection;

                // Without a connection, the notification is about a license: a hash of the license
                // ID, not the ID itself, goes into the excluded list in the options. An empty
                // license ID returns at once, before the refresh below.
                if (con == null)
                {
                    if (string.IsNullOrEmpty(info.LicenseID))
                        return;

                    OptionManager.OptionExtension.ExcludedLicenseNotifications.Add(Daldevel.Cryptography.Managed.HashPassword(System.Text.Encoding.UTF8.GetBytes(info.LicenseID), 10000));
                }
                else
                {
                    // A connection-backed notification is excluded by flagging its connection and
                    // saving it.
                    con.ExcludeFromNotifications = true;
                    ConnectionManager.SaveConnection(Engine, con, null, true, true, false);
                }
            }

            // The list is rebuilt once, after all selected rows are processed.
            NotificationManager.Refresh(Engine);

            this.RefreshData();
        }

        [Action("mnuIgnore_Click:")]
        private void mnuIgnore_Click(NSObject sender)
        {
            if (SelectedNotification == null)
            {
                return;
            }

            var currentEngine = EngineCurrencyManager.CurrentUIEngine;

            // Acts on the first selected notification only, using the UI engine.
            NotificationManager.IgnoreNotification(SelectedNotification, currentEngine);
        }

        [Action("mnuRefresh_Click:")]
        private void mnuRefresh_Click(NSObject sender)
        {
            this.RefreshData();
        }

        [Action("mnuSelectInNavigationPane_Click:")]
        private void mnuSelectInNavigationPane_Click(NSObject sender)
        {
            this.SelectInNavigationPane();
        }

        [Action("mnuView_Click:")]
        private void mnuView_Click(NSObject sender)
        {
            this.View();
        }

        #endregion

        #region Subclasses

        /// <summary>
        /// Row model that adds the image, colour, time and vault keys the table binds to; it keeps
        /// the engine and the notification for those getters.
        /// </summary>
        public class ActionCenterNotificationsModel : NotificationInfoModel
        {
            private readonly Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine;
            private readonly NotificationInfo notification;

            public ActionCenterNotificationsModel(Daldevel.RemoteDesktopManager.Managers.ConnectionEngine engine, NotificationInfo notification) : base(engine, notification)
            {
                this.engine = engine;
                this.notification = notification;
            }

            [Export("stateSmallImage")]
            public NSImage StateSmallImage
            {
                get { return NotificationInfo.StateSmallImage; }
            }

            [Export("textColor")]
            public NSColor TextColor
            {
                get
                {
                    // Info shows blue, Error and Warning both show red, and any other level uses
                    // the theme's normal text colour.
                    return (NSColor)(notification.Level switch
                    {
                        Daldevel.RemoteDesktopManager.NotificationInfoLevel.Info => Daldevel.RemoteDesktopManager.Managers.ThemeManager.ColorBlue,
                        Daldevel.RemoteDesktopManager.NotificationInfoLevel.Error => Daldevel.RemoteDesktopManager.Managers.ThemeManager.ColorRed,
                        Daldevel.RemoteDesktopManager.NotificationInfoLevel.Warning => Daldevel.RemoteDesktopManager.Managers.ThemeManager.ColorRed,
                        _ => Daldevel.RemoteDesktopManager.Managers.ThemeManager.TextForeColor,
                    });
                }
            }

            [Export("time")]
            public string Time
            {
                get
                {
                    // Short time string of the notification date, or null when it has no date.
                    return NotificationInfo.Date?.ToShortTimeString();
                }
            }

            [Export("vault")]
            public string Vault
            {
                get
                {
                    // Display name of the engine's repository, or null when the engine has none.
                    return this.engine.Repository?.DisplayName;
                }
            }
        }
        #endregion
    }
}
