/*
 * Backs the licenses tab of security management by filling an array controller with one model per
 * license from SecurityManager, while an action bar drives add, delete, edit, assign and refresh.
 * Add, edit and assign each run a LicenseInfoViewController sheet and save the license only on OK.
 * They then log the save through ProcessSaveLicense, update the license's users when it succeeded,
 * and reload the list. The canEdit flag is recomputed from the list size after loading, adding and
 * deleting, and enables the row-dependent buttons through bindings. A context menu toggles whether
 * the selected license's notifications are excluded, kept as a hash of its ID in OptionExtension.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers.OptionManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registered name lets the nib and the Objective-C runtime create this controller.
    /// </summary>
    [Register("SecurityManagementLicensesTabViewController")]
    public class SecurityManagementLicensesTabViewController : BaseSecurityManagementViewController, INSMenuDelegate
    {
        /// <summary>
        /// Backing field for canEdit; write it through the property so the key-value notifications
        /// fire.
        /// </summary>
        private bool _canEdit;

        public SecurityManagementLicensesTabViewController(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityManagementLicensesTabViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Loads the SecurityManagementLicensesTabView nib from the main bundle and keeps the
        /// parent security management controller.
        /// </summary>
        public SecurityManagementLicensesTabViewController(SecurityManagementViewController parent) : base("SecurityManagementLicensesTabView", NSBundle.MainBundle, parent)
        {
        }

        /// <summary>
        /// Hides the base View with a typed cast, so the loaded view must be a
        /// SecurityManagementLicensesTabView.
        /// </summary>
        public new SecurityManagementLicensesTabView View => (SecurityManagementLicensesTabView)base.View;

        /// <summary>
        /// Hands the base class this tab's outlets, so the shared list logic works on the license
        /// controller and table.
        /// </summary>
        protected override NSArrayController arrayList => acLicenseList;
        protected override NSTableView tableViewList => tvLicenseList;

        [Outlet]
        private Client.Controls.ActionBar acBar { get; set; }

        [Outlet]
        private NSArrayController acLicenseList { get; set; }

        [Outlet]
        private NSMenuItem excludeNotification { get; set; }

        [Outlet]
        private NSTableView tvLicenseList { get; set; }

        /// <summary>
        /// Exported for key-value bindings: the delete, edit and assign buttons bind their enabled
        /// state to this key.
        /// </summary>
        [Export("canEdit")]
        bool canEdit
        {
            get => _canEdit;
            set
            {
                // The Will/Did pair is what makes bound buttons re-read the value; setting the
                // field alone would leave them stale.
                WillChangeValue("canEdit");
                _canEdit = value;
                DidChangeValue("canEdit");
            }
        }

        /// <summary>
        /// Reads only the first selected object and returns null when nothing is selected or the
        /// object is not a DataSourceLicenseModel, so every caller must handle null.
        /// </summary>
        private DataSourceLicense SelectedLicense
        {
            get
            {
                if (arrayList == null || arrayList.SelectedObjects == null || arrayList.SelectedObjects.Length == 0)
                {
                    return null;
                }
                if (!(arrayList.SelectedObjects[0] is Client.Scaffolds.DataSourceLicenseModel model))
                {
                    return null;
                }

                return model.DataSourceLicense;
            }
        }
        
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            
            // Double-clicking a row behaves like the edit button; Release detaches this handler.
            tvLicenseList.DoubleClick += EditButton_Click;
            
            acBar.AddActionButton(AddButton_Click, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddUser);
            // Only delete, edit and assign are bound to canEdit, so add and refresh stay enabled
            // on an empty list.
            acBar.AddActionButton(DeleteButton_Click, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butDelete).Bind("enabled", this, "canEdit", null);
            acBar.AddActionButton(EditButton_Click, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit).Bind("enabled", this, "canEdit", null);
            acBar.AddActionButton(AssignButton_Click, NSImage.ImageNamed(NSImageName.Everyone), UIResources.lblAssignLicense).Bind("enabled", this, "canEdit", null);
            var refreshButton = acBar.AddActionButton(RefreshButton_Click, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

            // With zero licenses, canEdit is false and the three bound buttons are disabled; one
            // or more enables them.
            canEdit = arrayList.ArrangedObjects().Length >= 1;
        }

        /// <summary>
        /// Returns false only for UnableToLoad, after showing an error; callers then skip updating
        /// the license's users. Saved logs an addition, UpdateRowCount logs an edit, and any other
        /// result returns true without logging.
        /// </summary>
        public bool ProcessSaveLicense(DataSourceLicense license, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.UnableToLoad:
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveRepository);
                    return false;

                case SaveDataRowResult.Saved:
                    SecurityManager.LogLicenseAdded(license);
                    break;
                case SaveDataRowResult.UpdateRowCount:
                    SecurityManager.LogLicenseEdited(license);
                    break;
            }

            return true;
        }
        
        /// <summary>
        /// A forced refresh clears the ConnectionManager cache and reloads its settings first. The
        /// kernel's settings are refreshed in either case before the licenses are read.
        /// </summary>
        public override void RefreshDataList(bool forceRefresh)
        {
            if (forceRefresh)
            {
                Managers.ConnectionManager.ResetCache();
                Managers.ConnectionManager.RefreshDataSourceSettings();
            }

            Kernel.ConnectionService.RefreshDataSourceSettings();

            var model = new SimpleArrayModel();
            foreach (DataSourceLicense license in SecurityManager.GetLicenses())
            {
                // Each license is wrapped in its own model so the array controller can bind to it.
                model.InsertObject(new Client.Scaffolds.DataSourceLicenseModel(license));
            }

            if (ListModel != null)
            {
                // Carries the previous model's selection over to the new one so a reload keeps the
                // same rows selected by index.
                model.SelectionIndexes = ListModel.SelectionIndexes;
            }

            NSIndexSet selectionIndexes = null;
            // Backup current selection before we call autorelease ListModel
            if (acLicenseList != null)
                selectionIndexes = acLicenseList.SelectionIndexes;

            ListModel = model;

            // Reapplies the controller's selection after the model swap, which otherwise can reset
            // it.
            if (selectionIndexes != null)
                acLicenseList.SelectionIndexes = selectionIndexes;
        }
        
        [Export("menu:willHighlightItem:")]
        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
            
        }

        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            // Checks the menu item when any stored hash verifies against the selected license's
            // ID; with no selection VerifyPassword returns false, so the item shows Off.
            excludeNotification.State = OptionExtension.ExcludedLicenseNotifications.FirstOrDefault(x => VerifyPassword(x)) != null ? NSCellStateValue.On : NSCellStateValue.Off;

            var clickedRow = tvLicenseList.ClickedRow;
            // ClickedRow is negative when no row was right-clicked, so the current selection is
            // kept; otherwise the clicked row becomes the selection the menu actions act on.
            if (clickedRow >= 0)
            {
                arrayList.SelectionIndexes = new NSIndexSet(clickedRow);
            }
        }
        
        public override bool Release()
        {
            // When the base release declines, this stops early and leaves the double-click handler
            // attached.
            if (!base.Release())
                return false;
            
            if (tvLicenseList != null)
            {
                tvLicenseList.DoubleClick -= EditButton_Click;
            }
            return true;
        }

        private void AddButton_Click(object sender, EventArgs e)
        {
            // With an expired data source, only the subscription message is shown and nothing is
            // created.
            if (SecurityManager.IsDataSourceExpired)
            {
                UIManager.ShowExpiredSubscriptionMessage();
                return;
            }

            DataSourceLicense tmpLicense = new DataSourceLicense();
            // The sheet edits tmpLicense itself, and the true argument is passed only for this
            // new-license case.
            using (LicenseInfoViewController infoViewController = new LicenseInfoViewController(new Client.Scaffolds.DataSourceLicenseModel(tmpLicense), SecurityManager, true))
            {
                DialogResult dlgResult = DialogHelper.RunSheetForController(infoViewController);
                // Cancelling returns before the refresh, so the list and canEdit stay as they
                // were.
                if (dlgResult != DialogResult.OK)
                    return;

                SaveDataRowResult saveResult = SecurityManager.SaveLicense(tmpLicense);
                var success = ProcessSaveLicense(tmpLicense, saveResult);
                if (success)
                {
                    // Reads ModifiedUsers inside the using block, while the sheet controller is
                    // still undisposed.
                    SecurityManager.UpdateLicenseUsers(tmpLicense.Serial, infoViewController.ModifiedUsers);
                }
            }

            RefreshDataList(true);
            canEdit = arrayList.ArrangedObjects().Length >= 1;
        }

        private void AssignButton_Click(object sender, EventArgs e)
        {
            if (SelectedLicense == null)
                return;
            // Passes the selected license itself rather than a clone, unlike EditButton_Click, so
            // edits made in the sheet land on the listed object.
            using (LicenseInfoViewController infoViewController = new LicenseInfoViewController(new Client.Scaffolds.DataSourceLicenseModel(SelectedLicense), SecurityManager, false, 1))
            {
                if (DialogHelper.RunSheetForController(infoViewController) != DialogResult.OK)
                {
                    return;
                }

                // SelectedLicense is re-read on each use, so this saves whatever row is selected
                // after the sheet closes.
                var result = SecurityManager.SaveLicense(SelectedLicense);
                var success = ProcessSaveLicense(SelectedLicense, result);
                if (success)
                {
                    SecurityManager.UpdateLicenseUsers(SelectedLicense.Serial, infoViewController.ModifiedUsers);
                }
            }

            RefreshDataList(true);
        }

        private void DeleteButton_Click(object sender, EventArgs e)
        {
            DataSourceLicense license = SelectedLicense;
            if (license == null)
                return;
            
            if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteThisLicense) != DialogResult.Yes)
                return;

            // The deletion is logged only when DeleteLicense reports success, but the list is
            // reloaded either way.
            if (SecurityManager.DeleteLicense(license))
            {
                SecurityManager.LogLicenseDeleted(license);
            }

            RefreshDataList(true);
            canEdit = arrayList.ArrangedObjects().Length >= 1;
        }

        private void EditButton_Click(object sender, EventArgs e)
        {
            DataSourceLicense origLicense = SelectedLicense;
            if (origLicense == null)
                return;
            // The sheet edits a clone, and on cancel the method returns without saving or
            // refreshing.
            DataSourceLicense modifiedLicense = (DataSourceLicense)origLicense.Clone();
            
            using (LicenseInfoViewController infoViewController = new LicenseInfoViewController(new Client.Scaffolds.DataSourceLicenseModel(modifiedLicense), SecurityManager, false))
            {
                if (DialogHelper.RunSheetForController(infoViewController) != DialogResult.OK)
                    return;

                SaveDataRowResult saveResult = SecurityManager.SaveLicense(modifiedLicense);
                var success = ProcessSaveLicense(modifiedLicense, saveResult);
                if (success)
                {
                    SecurityManager.UpdateLicenseUsers(modifiedLicense.Serial, infoViewController.ModifiedUsers);
                }
            }

            RefreshDataList(true);
        }

        private void RefreshButton_Click(object sender, EventArgs e)
        {
            RefreshDataList(true);
        }

        [Action("excludeNotification_Click:")]
        private void ExcludeNotification_Click(NSObject sender)
        {
            if (SelectedLicense == null)
                return;

            // Drops every stored hash that matches the selected license before deciding whether to
            // add one back. An Off item (not excluded) therefore becomes excluded, and an On item
            // ends up removed, which toggles the state.
            OptionExtension.ExcludedLicenseNotifications.RemoveAll(x => VerifyPassword(x));
            if (excludeNotification.State == NSCellStateValue.Off)
            {
                // Stores a hash of the license ID's UTF-8 bytes rather than the ID itself; entries
                // can then only be matched through VerifyPassword, not compared directly.
                OptionExtension.ExcludedLicenseNotifications.Add(Daldevel.Cryptography.Managed.HashPassword(Encoding.UTF8.GetBytes(SelectedLicense.ID.ToString()), 10000u));
            }
        }

        /// <summary>
        /// Despite its name, this checks whether a stored hash belongs to the currently selected
        /// license's ID, returning false when nothing is selected.
        /// </summary>
        private bool VerifyPassword(byte[] hash)
        {
            DataSourceLicense license = SelectedLicense;
            if (license == null)
                return false;

            return Daldevel.Cryptography.Managed.VerifyPassword(Encoding.UTF8.GetBytes(license.ID.ToString()), hash);
        }

        /// <summary>
        /// Disposes each outlet and sets it to null, so later null checks such as the one in
        /// Release skip it.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (acBar != null)
            {
                acBar.Dispose();
                acBar = null;
            }

            if (acLicenseList != null)
            {
                acLicenseList.Dispose();
                acLicenseList = null;
            }

            if (tvLicenseList != null)
            {
                tvLicenseList.Dispose();
                tvLicenseList = null;
            }

            if (excludeNotification != null)
            {
                excludeNotification.Dispose();
                excludeNotification = null;
            }
        }
    }
}
