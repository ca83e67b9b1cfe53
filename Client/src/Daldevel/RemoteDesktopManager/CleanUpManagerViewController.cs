/*
 * Backs a clean-up dialog where the user picks history and log categories, a cutoff date, a
 * history scope and an optional backup file. Each checkbox, the date, the backup path and the
 * repository flag is an exported property, and every setter wraps its field assignment in
 * WillChangeValue/DidChangeValue with the exported key so bound controls refresh. A scope change
 * runs SetControlStates, which recomputes RepositoryEnable. Before the dialog accepts,
 * OnBeforeOKClick checks the backup path, asks about overwriting, and asks for a final
 * confirmation that quotes how many categories are checked.
 */
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CleanUpManagerViewController")]
    public class CleanUpManagerViewController : Client.BaseViewController
    {
        /// <summary>
        /// Plain field with no change notification of its own; the observed key is
        /// selectedDeleteHistoryScope, so any code that assigns it directly must raise that key's
        /// notifications and call SetControlStates itself, as AwakeFromNib does.
        /// </summary>
        public DeleteHistoryScope SelectedHistoryScope;
        /// <summary>
        /// Backing fields for the observable properties below; OnBeforeOKClick and
        /// GetCategoriesNumber read some of them directly, which gives the same values as the
        /// properties.
        /// </summary>
        private bool chkAttachmentHistory;
        private bool chkConnectionHandbookHistory;
        private bool chkConnectionHistories;
        private bool chkActivityLogs;
        private bool chkAdministrationLogs;
        private bool chkCreateBackup;
        private bool chkDeleteDataSourceHistories;
        private bool chkDeletedHistories;
        private bool chkDeleteHistories;
        private bool chkDeleteLogs;
        private bool chkRepositoryHistories;
        private bool chkSystemSettingsHistory;
        private bool chkTaskHistory;
        private bool chkUserInfoHistory;
        private string backupFile;
        private NSDate deleteDate;
        private NSArray deleteHistoryScope;
        private bool repositoryEnable;

        #region "Constructors"
        public CleanUpManagerViewController(NativeHandle handle) : base(handle)
        {
        }

        // Called when created from unmanaged code
        [Export("initWithCoder:")]
        public CleanUpManagerViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Only this constructor sets the default cutoff date; the handle and coder constructors
        /// leave deleteDate null.
        /// </summary>
        public CleanUpManagerViewController(ConnectionEngine engine) : base(engine, "CleanUpManagerView", NSBundle.MainBundle)
        {
            // 60 × 60 × 24 × 30 = 2,592,000 seconds, so the default cutoff is 30 days before now;
            // it goes through the property so the bound date control is notified.
            DeleteDate = NSDate.Now.AddSeconds(-(60.0 * 60.0 * 24.0 * 30));

            // one month
        }

        #endregion

        /// <summary>
        /// The Export key, WillChangeValue and DidChangeValue strings must all match; if one is
        /// renamed alone, bound controls stop seeing changes. The same rule applies to every
        /// property below.
        /// </summary>
        [Export("chkAttachmentHistory")]
        public bool ChkAttachmentHistory
        {
            get => chkAttachmentHistory;
            set
            {
                WillChangeValue("chkAttachmentHistory");
                chkAttachmentHistory = value;
                DidChangeValue("chkAttachmentHistory");
            }
        }

        [Export("chkConnectionHandbookHistory")]
        public bool ChkConnectionHandbookHistory
        {
            get => chkConnectionHandbookHistory;
            set
            {
                WillChangeValue("chkConnectionHandbookHistory");
                chkConnectionHandbookHistory = value;
                DidChangeValue("chkConnectionHandbookHistory");
            }
        }

        [Export("chkConnectionHistories")]
        public bool ChkConnectionHistories
        {
            get => chkConnectionHistories;
            set
            {
                WillChangeValue("chkConnectionHistories");
                chkConnectionHistories = value;
                DidChangeValue("chkConnectionHistories");
            }
        }

        [Export("chkActivityLogs")]
        public bool ChkActivityLogs
        {
            get => chkActivityLogs;
            set
            {
                WillChangeValue("chkActivityLogs");
                chkActivityLogs = value;
                DidChangeValue("chkActivityLogs");
            }
        }

        [Export("chkAdministrationLogs")]
        public bool ChkAdministrationLogs
        {
            get => chkAdministrationLogs;
            set
            {
                WillChangeValue("chkAdministrationLogs");
                chkAdministrationLogs = value;
                DidChangeValue("chkAdministrationLogs");
            }
        }

        [Export("chkCreateBackup")]
        public bool ChkCreateBackup
        {
            get => chkCreateBackup;
            set
            {
                WillChangeValue("chkCreateBackup");
                chkCreateBackup = value;
                DidChangeValue("chkCreateBackup");
            }
        }

        [Export("chkDeleteDataSourceHistories")]
        public bool ChkDeleteDataSourceHistories
        {
            get => chkDeleteDataSourceHistories;
            set
            {
                WillChangeValue("chkDeleteDataSourceHistories");
                chkDeleteDataSourceHistories = value;
                DidChangeValue("chkDeleteDataSourceHistories");
            }
        }

        [Export("chkDeletedHistories")]
        public bool ChkDeletedHistories
        {
            get => chkDeletedHistories;
            set
            {
                WillChangeValue("chkDeletedHistories");
                chkDeletedHistories = value;
                DidChangeValue("chkDeletedHistories");
            }
        }

        [Export("chkDeleteHistories")]
        public bool ChkDeleteHistories
        {
            get => chkDeleteHistories;
            set
            {
                WillChangeValue("chkDeleteHistories");
                chkDeleteHistories = value;
                DidChangeValue("chkDeleteHistories");
            }
        }

        /// <summary>
        /// Bindings use the exported key chkDeleteLogs, not the C# property name, so renaming the
        /// property does not affect the nib.
        /// </summary>
        [Export("chkDeleteLogs")]
        public bool ChkDeletelogs
        {
            get => chkDeleteLogs;
            set
            {
                WillChangeValue("chkDeleteLogs");
                chkDeleteLogs = value;
                DidChangeValue("chkDeleteLogs");
            }
        }

        [Export("chkRepositoryHistories")]
        public bool ChkRepositoryHistories
        {
            get => chkRepositoryHistories;
            set
            {
                WillChangeValue("chkRepositoryHistories");
                chkRepositoryHistories = value;
                DidChangeValue("chkRepositoryHistories");
            }
        }

        [Export("chkSystemSettingsHistory")]
        public bool ChkSystemSettingsHistory
        {
            get => chkSystemSettingsHistory;
            set
            {
                WillChangeValue("chkSystemSettingsHistory");
                chkSystemSettingsHistory = value;
                DidChangeValue("chkSystemSettingsHistory");
            }
        }

        [Export("chkTaskHistory")]
        public bool ChkTaskHistory
        {
            get => chkTaskHistory;
            set
            {
                WillChangeValue("chkTaskHistory");
                chkTaskHistory = value;
                DidChangeValue("chkTaskHistory");
            }
        }

        [Export("chkUserInfoHistory")]
        public bool ChkUserInfoHistory
        {
            get => chkUserInfoHistory;
            set
            {
                WillChangeValue("chkUserInfoHistory");
                chkUserInfoHistory = value;
                DidChangeValue("chkUserInfoHistory");
            }
        }

        [Export("backupFile")]
        public string BackupFile
        {
            get => backupFile;
            set
            {
                WillChangeValue("backupFile");
                backupFile = value;
                DidChangeValue("backupFile");
            }
        }

        [Export("deleteDate")]
        public NSDate DeleteDate
        {
            get => deleteDate;
            set
            {
                WillChangeValue("deleteDate");
                deleteDate = value;
                DidChangeValue("deleteDate");
            }
        }

        /// <summary>
        /// Written by SetControlStates whenever the scope changes, rather than set directly by the
        /// user.
        /// </summary>
        [Export("repositoryEnable")]
        public bool RepositoryEnable
        {
            get => repositoryEnable;
            set
            {
                WillChangeValue("repositoryEnable");
                repositoryEnable = value;
                DidChangeValue("repositoryEnable");
            }
        }

        /// <summary>
        /// Hides the base View with a cast; it throws InvalidCastException if the loaded view is
        /// not a CleanUpManagerView.
        /// </summary>
        public new CleanUpManagerView View
        {
            get => (CleanUpManagerView) base.View;
        }

        /// <summary>
        /// Write-only. A null value, or a Value that is not a defined DeleteHistoryScope member,
        /// falls back to CurrentUser instead of storing an undefined scope. After notifying, it
        /// recomputes RepositoryEnable so repository-related state follows the new scope.
        /// </summary>
        [Export("selectedDeleteHistoryScope")]
        private Client.Scaffolds.EnumValueModel SelectedDeleteHistoryScope
        {
            set
            {
                WillChangeValue("selectedDeleteHistoryScope");
                if (value == null || !Enum.IsDefined(typeof(DeleteHistoryScope), value.Value))
                {
                    SelectedHistoryScope = DeleteHistoryScope.CurrentUser;
                }
                else
                {
                    SelectedHistoryScope = (DeleteHistoryScope) value.Value;
                }

                DidChangeValue("selectedDeleteHistoryScope");
                SetControlStates();
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            headerView.Title = UIResources.lblCleanUpManager;
            headerView.Image = ImageResources.GetSvgImage("CleanUp", ImagePaletteType.DefaultColorsInTemplates, 32);

            // Non-administrators are forced to the DataSource scope; the field is set directly, so
            // the notifications are raised by hand here, and the SetControlStates call below then
            // makes RepositoryEnable false for them.
            if (!Engine.Context.IsAdministrator)
            {
                WillChangeValue("selectedDeleteHistoryScope");
                SelectedHistoryScope = DeleteHistoryScope.DataSource;
                DidChangeValue("selectedDeleteHistoryScope");
            }

            SetControlStates();
        }

        /// <summary>
        /// Checks run in order: base validation, backup path required, overwrite prompt, final
        /// confirmation, then an activity-log backup recheck. It returns false as soon as input is
        /// missing or the user declines, and true only once every check passes.
        /// </summary>
        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // Switching to the backup tab puts the empty path field in view.
            if (chkCreateBackup && string.IsNullOrEmpty(BackupFile))
            {
                UIManager.ShowErrorMessage(MsgResources.TheBackupFileIsRequired);
                TabView.Select(backupTab);
                return false;
            }

            // Records that overwriting was already accepted, so the activity-log check further
            // down does not ask the same question a second time.
            var overwriteConfirmed = false;
            // The overwrite question is asked whenever a path is filled in, even if the
            // create-backup box is unchecked.
            if (!string.IsNullOrEmpty(BackupFile))
            {
                if (File.Exists(BackupFile))
                {
                    if (UIManager.ShowYesNoQuestionMessage(MsgResources.ThisFileAlreadyExistsDoYouWantToOverwriteIt) != DialogResult.Yes)
                    {
                        return false;
                    }

                    overwriteConfirmed = true;
                }
            }

            // The backup flag chooses the message wording; GetCategoriesNumber fills the
            // placeholder, for example 3 when attachment, task and activity-log boxes are checked.
            var message = String.Format(chkCreateBackup ? MsgResources.YouAreAboutToDeleteDataFromXHistoryAndLogCategoriesDoYouWishToProceed : MsgResources.YouAreAboutToDeleteDataFromXHistoryAndLogCategories, GetCategoriesNumber());

            // Only Cancel (the Back button) stops here; any other result continues.
            if (Kernel.UIService.ShowQuestionMessage(message, MsgResources.Proceed_anyway, UIResources.lblBack) == DialogResult.Cancel)
            {
                return false;
            }

            // With activity logs and backup both on, the path is required again, and an existing
            // file prompts again only if overwriting was not confirmed above.
            if (ChkActivityLogs && ChkCreateBackup)
            {
                if (string.IsNullOrEmpty(BackupFile))
                {
                    UIManager.ShowErrorMessage(MsgResources.TheBackupFileIsRequired);
                    return false;
                }

                if (!overwriteConfirmed && File.Exists(BackupFile))
                {
                    if (UIManager.ShowYesNoQuestionMessage(MsgResources.ThisFileAlreadyExistsDoYouWantToOverwriteIt) != DialogResult.Yes)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #region "Private Methods"

        /// <summary>
        /// Counts ten category flags. The create-backup, data-source-histories, delete-histories
        /// and delete-logs flags are not counted. For example, attachment, system settings and
        /// administration logs checked gives 3.
        /// </summary>
        private int GetCategoriesNumber()
        {
            var categories = 0;

            var Lcategories = new List<bool>();
            Lcategories.Add(chkAttachmentHistory);
            Lcategories.Add(chkSystemSettingsHistory);
            Lcategories.Add(chkTaskHistory);
            Lcategories.Add(chkUserInfoHistory);
            Lcategories.Add(chkConnectionHandbookHistory);
            Lcategories.Add(chkConnectionHistories);
            Lcategories.Add(chkRepositoryHistories);
            Lcategories.Add(chkDeletedHistories);
            Lcategories.Add(ChkActivityLogs);
            Lcategories.Add(ChkAdministrationLogs);

            foreach (var depChecked in Lcategories)
            {
                if (depChecked)
                {
                    categories++;
                }
            }

            return categories;
        }

        /// <summary>
        /// RepositoryEnable is true unless the scope is DataSource or DataSourceAndFolder; for
        /// example CurrentUser gives true and DataSource gives false.
        /// </summary>
        private void SetControlStates()
        {
            RepositoryEnable = SelectedHistoryScope != DeleteHistoryScope.DataSourceAndFolder && SelectedHistoryScope != DeleteHistoryScope.DataSource;
        }

        #endregion

        #region "Outlets"

        [Outlet]
        private NSTabViewItem backupTab { get; set; }

        [Outlet]
        private Client.HeaderView headerView { get; set; }

        [Outlet]
        private NSTabView TabView { get; set; }

        #endregion

        #region "Actions"
        /// <summary>
        /// Opens a save panel with the XML filter and a name built from the current data source.
        /// </summary>
        [Action("SelectBackupFile:")]
        private void SelectBackupFile(NSObject sender)
        {
            // Spaces in the data source name become hyphens; for example "My Source" gives
            // "Backup_My-Source_Logs".
            string defaultName = "Backup_" + Engine.DataSource.ToString().Replace(" ", "-") + "_Logs";
            Kernel.UIService.ShowSavePanel(FilterConsts.XML_FILTER, defaultName, false, true, fileName =>
            {
                // An empty or null name leaves any earlier BackupFile untouched.
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                // Set through the property so the bound path field updates.
                BackupFile = fileName;
            });
        }
        #endregion

        /// <summary>
        /// Each outlet is disposed and then cleared, so the null checks make a second call do
        /// nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (headerView != null)
            {
                headerView.Dispose();
                headerView = null;
            }

            if (TabView != null)
            {
                TabView.Dispose();
                TabView = null;
            }

            if (backupTab != null)
            {
                backupTab.Dispose();
                backupTab = null;
            }
        }
    }
}
