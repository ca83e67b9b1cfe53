/*
 * Lists data source licenses in a table bound to an array controller, and lets the user add, edit,
 * delete and assign users to them through a license info sheet, reloading the list afterwards.
 * Every save goes through SecurityManager.SaveLicense, then ProcessSaveLicense logs or reports the
 * outcome, and user assignments are written only when that returns true. The selected license is
 * always read through the license property. A context menu item marks whether notifications are
 * excluded for the selected license, kept in the options as HashPassword output of the license ID
 * rather than the ID itself.
 */
using System;
using System.Linq;
using System.Text;
using AppKit;
using Client;
using Client.Scaffolds;
using Client.Controls;
using Foundation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Cryptography;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SecurityManagementLicensesTabViewController")]
	public class SecurityManagementLicensesTabViewController : BaseSecurityManagementViewController, INSMenuDelegate
    {

        [Outlet]
        private ActionBar acBar { get; set; }
        [Outlet]
        private NSArrayController acLicenseList { get; set; }
        [Outlet]
        private NSMenuItem excludeNotification { get; set; }
        [Outlet]
        private NSTableView tvLicenseList { get; set; }

        /// <summary>
        /// Backing store for canEdit; set it through the property so bound buttons are notified.
        /// </summary>
        private bool canEditValue;

        /// <summary>
        /// WillChangeValue and DidChangeValue raise key-value observing notifications, so the
        /// delete, edit and assign buttons bound to canEdit enable or disable as soon as the value
        /// changes.
        /// </summary>
        [Export("canEdit")]
		private bool canEdit {
            get { return this.canEditValue; }
            set {
                this.WillChangeValue("canEdit");
                this.canEditValue = value;
                this.DidChangeValue("canEdit");
            }
        }
        

		public SecurityManagementLicensesTabViewController (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SecurityManagementLicensesTabViewController (NSCoder coder) : base (coder)
		{
		}

		/// <summary>
		/// Loads the controller's nib by name from the main bundle and keeps the parent security
		/// management controller.
		/// </summary>
		public SecurityManagementLicensesTabViewController(SecurityManagementViewController parent) : base("SecurityManagementLicensesTabViewController", NSBundle.MainBundle, parent)
        {
        }


        /// <summary>
        /// Toggles the exclusion for the selected license: the check state set in MenuWillOpen is
        /// not changed by the click, so Off means not yet excluded and an entry is added, while On
        /// leads only to the removal.
        /// </summary>
        [Action("excludeNotification_Click:")]
		void excludeNotification_Click (Foundation.NSObject sender)
        {
            if (license == null)
            {
                return;
            }

            // Stored entries are hashes, so each one must be checked with VerifyPassword against
            // the ID bytes; removing all matches first keeps at most one entry per license.
            OptionManager.OptionExtension.ExcludedLicenseNotifications.RemoveAll(x => Cryptography.Managed.VerifyPassword(Encoding.UTF8.GetBytes(license.ID.ToString()), x));

            if (this.excludeNotification.State == NSCellStateValue.Off)
            {
                OptionManager.OptionExtension.ExcludedLicenseNotifications.Add(Cryptography.Managed.HashPassword(Encoding.UTF8.GetBytes(license.ID.ToString()), 10000));
            }
        }

		/// <summary>
		/// Disposes and nulls each outlet; the null checks make a repeated call do nothing.
		/// </summary>
		void ReleaseDesignerOutlets ()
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

		public new SecurityManagementLicensesTabView View { get { return (SecurityManagementLicensesTabView)base.View; } }

        /// <summary>
        /// Hands the base controller the array controller and table outlets it works with.
        /// </summary>
        protected override NSArrayController arrayList { get { return acLicenseList; } }

        protected override NSTableView tableViewList { get {  return tvLicenseList;} }

        /// <summary>
        /// Double-click on a row opens the edit sheet; add and refresh stay enabled, while the
        /// other three buttons follow canEdit.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            tvLicenseList.DoubleClick += EditDataSource_EventHandler;

            acBar.AddActionButton(AddUser_EventHandler, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddUser);
            acBar.AddActionButton(DeleteUser_EventHandler, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butDelete).Bind("IsEnabled", this, "canEdit", null);
            acBar.AddActionButton(EditDataSource_EventHandler, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit).Bind("IsEnabled", this, "canEdit", null);
            acBar.AddActionButton(AssignUserFromLicense_EventHandler, NSImage.ImageNamed(NSImageName.ListViewTemplate), UIResources.lblAssignLicense).Bind("IsEnabled", this, "canEdit", null);
            acBar.AddActionButton(RefreshUser_EventHandler, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

            // For example, an empty list gives a length of 0, so canEdit is false and delete, edit
            // and assign start disabled.
            canEdit = arrayList.ArrangedObjects().Length >= 1;
        }

        /// <summary>
        /// The sheet edits the new, unsaved license object directly; nothing is saved unless it
        /// returns OK.
        /// </summary>
        void AddUser_EventHandler(object sender, EventArgs e)
        {
            if (SecurityManager.IsDataSourceExpired)
            {
                Kernel.UIService.ShowExpiredSubscriptionMessage();
                return;
            }
            
            DataSourceLicense license = new DataSourceLicense();

            using (LicenseInfoViewController licenseInfoController = new LicenseInfoViewController(new DataSourceLicenseModel(license), this.SecurityManager, true, 0))
            {
                // Cancelling returns inside the using block, so the controller is still disposed
                // but the list is not refreshed and canEdit is not recomputed.
                if (DialogHelper.RunSheetForController(licenseInfoController) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var saveResult = SecurityManager.SaveLicense(license);

                if (ProcessSaveLicense(license, saveResult))
                {
                    SecurityManager.UpdateLicenseUsers(license.Serial, licenseInfoController.ModifiedUsers);
                }
            }

            RefreshDataList(true);

            canEdit = arrayList.ArrangedObjects().Length >= 1;
        }

        /// <summary>
        /// Unlike the edit handler, this edits the selected license object itself rather than a
        /// clone.
        /// </summary>
        void AssignUserFromLicense_EventHandler(object sender, EventArgs e)
        {
            if (license == null)
            {
                return;
            }

            using (LicenseInfoViewController licenseInfoController = new LicenseInfoViewController(new DataSourceLicenseModel(license), this.SecurityManager, false, 1))
            {
                if (DialogHelper.RunSheetForController(licenseInfoController) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var saveResult = SecurityManager.SaveLicense(license);

                if (ProcessSaveLicense(license, saveResult))
                {
                    SecurityManager.UpdateLicenseUsers(license.Serial, licenseInfoController.ModifiedUsers);
                }
            }

            RefreshDataList(true);
        }

        /// <summary>
        /// The license is deleted only after a Yes answer, logged only when DeleteLicense returns
        /// true, and the list is reloaded either way.
        /// </summary>
        void DeleteUser_EventHandler(object sender, EventArgs e)
        {
            DataSourceLicense license = this.license;

            if (license == null)
            {
                return;
            }

            if (UIManager.ShowYesNoQuestionMessage(MsgResources.DoYouReallyWantToDeleteThisLicense) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            if (SecurityManager.DeleteLicense(license))
            {
                SecurityManager.LogLicenseDeleted(license);
            }
            RefreshDataList(true);

            // Recomputed after the reload so that deleting the last license disables the buttons
            // bound to canEdit.
            canEdit = arrayList.ArrangedObjects().Length >= 1;
        }

        /// <summary>
        /// Returns null when there is no array controller, no selection, or the first selected
        /// object is not a DataSourceLicenseModel; with several rows selected only the first
        /// counts.
        /// </summary>
        private DataSourceLicense license
        {
            get
            {
                if (arrayList == null || arrayList.SelectedObjects == null || arrayList.SelectedObjects.Length == 0)
                {
                    return null;
                }
                var currentDataSourceModel = arrayList.SelectedObjects[0] as DataSourceLicenseModel;
                if (currentDataSourceModel == null)
                {
                    return null;
                }
                return currentDataSourceModel.DataSourceLicense;
            }
        }

        /// <summary>
        /// Returns false only for Error, after showing a message; Add and Modify are logged, and
        /// any other result returns true without logging.
        /// </summary>
        public bool ProcessSaveLicense(DataSourceLicense license, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.Error:
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveRepository);
                    return false;
                case SaveDataRowResult.Add:
                    SecurityManager.LogLicenseAdded(license);
                    break;
                case SaveDataRowResult.Modify:
                    SecurityManager.LogLicenseEdited(license);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Working on a clone means a cancelled sheet leaves the object shown in the list
        /// unchanged.
        /// </summary>
        void EditDataSource_EventHandler(object sender, EventArgs e)
        {
            var license = this.license;

            if (license == null)
            {
                return;
            }

            license = (DataSourceLicense)license.Clone();

            using (LicenseInfoViewController licenseInfoController = new LicenseInfoViewController(new DataSourceLicenseModel(license), this.SecurityManager, false, 0))
            {
                if (DialogHelper.RunSheetForController(licenseInfoController) != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }

                var saveResult = SecurityManager.SaveLicense(license);
                if (ProcessSaveLicense(license, saveResult))
                {
                    SecurityManager.UpdateLicenseUsers(license.Serial, licenseInfoController.ModifiedUsers);
                }
            }

            RefreshDataList(true);
        }

        void RefreshUser_EventHandler(object sender, EventArgs e)
        {
            RefreshDataList(true);
        }

        /// <summary>
        /// With forceRefresh, the connection cache is cleared and the data source settings reloaded
        /// before the service refresh; then a new model is built from GetLicenses.
        /// </summary>
        public override void RefreshDataList(bool forceRefresh)
        {
            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
                ConnectionManager.RefreshDataSourceSettings(null);
            }

            Kernel.ConnectionService.RefreshDataSourceSettings();

            var list = new SimpleArrayModel();

            foreach (var license in SecurityManager.GetLicenses())
            {
                list.InsertObject(new DataSourceLicenseModel(license));
            }

            // Selection is carried over by index, not by license, so after a delete or reorder the
            // same index can point at a different license.
            if (ListModel != null)
            {
                list.SelectionIndexes = ListModel.SelectionIndexes;
            }

            // The array controller's selection is read before ListModel is replaced and reapplied
            // afterwards.
            NSIndexSet temp = null;
            if (acLicenseList != null)
            {
                temp = acLicenseList.SelectionIndexes;
            }
            ListModel = list;
            if(temp != null)
            {
                acLicenseList.SelectionIndexes = temp;
            }
        }

        /// <summary>
        /// Present only to satisfy the menu delegate; it does nothing.
        /// </summary>
        [Export("menu:willHighlightItem:")]
        public void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
        {
        }

        /// <summary>
        /// Sets the exclude item's check to On when any stored hash matches the selected license
        /// ID, and Off when none matches or nothing is selected.
        /// </summary>
        [Export("menuWillOpen:")]
        public void MenuWillOpen(NSMenu menu)
        {
            var byteArray = license == null ? null : OptionManager.OptionExtension.ExcludedLicenseNotifications.FirstOrDefault(x => Cryptography.Managed.VerifyPassword(Encoding.UTF8.GetBytes(license.ID.ToString()), x));
            excludeNotification.State = byteArray != null ? NSCellStateValue.On : NSCellStateValue.Off;

            // ClickedRow is negative when the menu did not open on a row, and then the selection
            // is left as it was.
            nint row = tvLicenseList.ClickedRow;
            if (row >= 0)
            {
                arrayList.SelectionIndexes = new NSIndexSet(row);
            }
        }

        /// <summary>
        /// The double-click handler is detached only when the base release succeeds; if it returns
        /// false, the handler stays attached and false is passed on.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            if (this.tvLicenseList != null)
            {
                this.tvLicenseList.DoubleClick -= EditDataSource_EventHandler;
            }
            return true;
        }
    }
}
