/*
 * Runs the repositories tab of the security management screen, listing repositories in a table and
 * letting the user add, edit, remove, refresh and assign users or roles to them. AwakeFromNib
 * builds the action bar, binds button enablement to the array controller's selection, and starts
 * observing that selection, which Release later undoes. RefreshDataList rebuilds the list model
 * from SecurityManager while trying to keep the current selection. Each command reads
 * SelectedItem, runs a modal sheet, saves or deletes through SecurityManager, and then reloads the
 * list.
 */
using System;
using System.Linq;
using ActionBar = Client.Controls.ActionBar;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using AppKit;
using System.Windows.Forms;
using Client.Scaffolds;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityManagementRepositoriesTabViewController")]
    public class SecurityManagementRepositoriesTabViewController : BaseSecurityManagementViewController
    {
        #region Fields
        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acList { get; set; }

        [Outlet]
        private NSTableView tvList { get; set; }

        /// <summary>
        /// Backing field for IsDefault; only the setter below should change it, so that key-value
        /// observers are notified.
        /// </summary>
        private bool _isDefault;
        #endregion

        #region Properties

        public new SecurityManagementRepositoriesTabView View
        {
            get
            {
                return (SecurityManagementRepositoriesTabView)base.View;
            }
        }

        protected override NSArrayController arrayList
        {
            get { return acList; }
        }

        protected override NSTableView tableViewList
        {
            get { return tvList; }
        }

        /// <summary>
        /// Unwraps the first selected row from its NSRepositoryEntity wrapper to the underlying
        /// RepositoryEntity, returning null when there is no controller, no selection, or the row
        /// is of another type.
        /// </summary>
        private RepositoryEntity SelectedItem
        {
            get
            {
                if (arrayList == null || arrayList.SelectedObjects == null || arrayList.SelectedObjects.Length == 0)
                {
                    return null;
                }

                var row = arrayList.SelectedObjects[0] as SecurityManagementRepositoriesTabViewController.NSRepositoryEntity;

                if (row != null)
                {
                    return row.Repository.Repository;
                }

                return null;
            }
        }

        /// <summary>
        /// Exported so the Remove button's second enabled binding can observe it; the
        /// Will/DidChangeValue pair is what makes that binding update.
        /// </summary>
        [Export("isDefault")]
        private bool IsDefault
        {
            get { return _isDefault; }
            set
            {
                WillChangeValue("isDefault");
                _isDefault = value;
                DidChangeValue("isDefault");
            }
        }
        #endregion

        #region Constructors
        public SecurityManagementRepositoriesTabViewController(IntPtr handle) : base(handle)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        [Export("initWithCoder:")]
        public SecurityManagementRepositoriesTabViewController(NSCoder coder) : base(coder)
        {
            // Note: this .ctor should not contain any initialization logic.
        }

        /// <summary>
        /// Loads the nib named after this class from the main bundle and hands the owning security
        /// management controller to the base.
        /// </summary>
        public SecurityManagementRepositoriesTabViewController(SecurityManagementViewController parent) : base("SecurityManagementRepositoriesTabViewController", NSBundle.MainBundle, parent)
        {
            // Note: this .ctor should not contain any initialization logic.
        }
        #endregion

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            // Double-clicking a row behaves like the Edit button; the handler is detached again in
            // Release.
            tvList.DoubleClick += cmdEdit_OnClick;

            abActions.AddActionButton(cmdAdd_OnClick, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddRepository);

            var removeButton = abActions.AddActionButton(cmdRemove_OnClick, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove);
            // AppKit combines "enabled" and "enabled2" bindings with a logical AND, so Remove is
            // enabled only when a row is selected and that row is not the default repository
            // (IsDefault negated).
            removeButton.Bind(new NSString("enabled"), acList, "selectedObjects", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            removeButton.Bind(new NSString("enabled2"), this, "isDefault", NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));

            abActions.AddActionButton(cmdEdit_OnClick, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit).Bind(new NSString("enabled"), acList, "selectedObjects", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            var mnuAssignUsers = new ActionBar.MenuItem(UIResources.mnuAssignUsers, cmdAssignUsers_OnClick);
            mnuAssignUsers.NativeItem.Bind(new NSString("enabled"), acList, "selectedObjects", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            var mnuAssignRoles = new ActionBar.MenuItem(UIResources.mnuAssignRoles, cmdAssignRoles_OnClick);
            mnuAssignRoles.NativeItem.Bind(new NSString("enabled"), acList, "selectedObjects", NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));

            var assignButton = abActions.AddMenuButton(NSImage.ImageNamed("assign"), new[] {mnuAssignUsers, mnuAssignRoles});

            var refreshItem = abActions.AddActionButton(cmdRefresh_OnClick, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

            // This observer feeds ObserveValue, which keeps IsDefault in sync with the selection;
            // Release removes it with the same key path and context.
            acList.AddObserver(this, new NSString("selectedObjects"), NSKeyValueObservingOptions.New, IntPtr.Zero);

            acList.SortDescriptors = new NSSortDescriptor[] { new NSSortDescriptor("ContentText", true) };
            // Selects the first row once sorting by ContentText is in place.
            arrayList.SelectionIndex = 0;
        }

        /// <summary>
        /// Only selection changes coming from acList are handled here; any other key path or sender
        /// goes to the base implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject control, NSDictionary change, IntPtr context)
        {
            switch (keyPath)
            {
                case "selectedObjects":
                    if (control == acList)
                    {
                        var selectedRepository = SelectedItem;

                        // IsDefault is true only when a row is selected and its ID equals
                        // Guid.Empty; with no selection it becomes false.
                        IsDefault = selectedRepository != null && selectedRepository.ID == Guid.Empty;
                        break;
                    }

                    base.ObserveValue(keyPath, control, change, context);
                    break;

                default:
                    base.ObserveValue(keyPath, control, change, context);
                    break;
            }
        }

        /// <summary>
        /// Returns false only for Failed, after showing an error; Inserted and Edited are logged,
        /// and any other result returns true without logging.
        /// </summary>
        public bool ProcessSaveRepository(RepositoryEntity repository, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.Failed:
                    {
                        var result = MessageBox.Show(MsgResources.UnableToSaveRepository);
                        return false;
                    }

                case SaveDataRowResult.Inserted:
                    SecurityManager.LogRepositoryAdded(repository);
                    break;

                case SaveDataRowResult.Edited:
                    SecurityManager.LogRepositoryEdited(repository);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Does nothing when the data source has no repository support; forceRefresh clears the
        /// connection cache first so GetAllRepositories reads fresh data.
        /// </summary>
        public override void RefreshDataList(bool forceRefresh)
        {
            if (!SecurityManager.IsRepositorySupported)
            {
                return;
            }

            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
            }

            var repositories = SecurityManager.GetAllRepositories();

            var repositoryList = new SimpleArrayModel
            {
                ContentArray = repositories.Select(r => new SecurityManagementRepositoriesTabViewController.NSRepositoryEntity(r)).ToNSMutableArray()
            };

            // Selection is carried over by index, not by object: after an insert or delete, the
            // same position may hold a different repository.
            if (ListModel != null)
            {
                repositoryList.SelectionIndexes = ListModel.SelectionIndexes;
            }

            // The array controller's selection is captured before ListModel is replaced and
            // reapplied afterwards, so the same row positions stay selected.
            NSIndexSet indexes = null;

            if (arrayList != null)
            {
                indexes = arrayList.SelectionIndexes;
            }

            ListModel = repositoryList;

            if (indexes != null)
            {
                arrayList.SelectionIndexes = indexes;
            }

            // Column widths are in points; the data property names are the keys each column binds
            // to on the row objects.
            ColumnBindings = new ColumnBinding[]
            {
                new ImageColumnBinding
                {
                    Name = "icon",
                    HeaderText = string.Empty,
                    DataPropertyName = "contentImage",
                    Width = 20
                },
                new ColumnBinding
                {
                    Name = "name",
                    HeaderText = UIResources.gbName,
                    DataPropertyName = "ContentText",
                    Width = 190
                },
                new ColumnBinding
                {
                    Name = "description",
                    HeaderText = UIResources.gbDescription,
                    DataPropertyName = "description",
                    Width = 210
                },
                new ImageColumnBinding
                {
                    Name = "allowOffline",
                    HeaderText = UIResources.lblAllowOffline,
                    DataPropertyName = "synchroPreference",
                    Width = 90
                }
            };
        }

        /// <summary>
        /// If the base refuses to release, the observer and double-click handler stay attached, so
        /// the controller remains fully wired.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            acList.RemoveObserver(this, new NSString("selectedObjects"), IntPtr.Zero);

            tvList.DoubleClick -= cmdEdit_OnClick;

            return true;
        }

        /// <summary>
        /// isAssignUsers picks whether the assignment sheet edits users (true) or roles (false); on
        /// OK the whole parent screen is refreshed, not just this list.
        /// </summary>
        private void EditRepositoryPermissions(bool isAssignUsers = true)
        {
            var selectedRepo = SelectedItem;

            if (selectedRepo == null)
            {
                return;
            }

            var result = DialogHelper.RunSheetForController(new RepositoryAssignViewController(new RepositoryEntityModel(selectedRepo), isAssignUsers, SecurityManager));

            if (result == DialogResult.OK)
            {
                Parent.RefreshData();
            }
        }

        /// <summary>
        /// An expired data source blocks adding before any dialog opens.
        /// </summary>
        private void cmdAdd_OnClick(object sender, EventArgs e)
        {
            if (SecurityManager.IsDataSourceExpired)
            {
                var result = Kernel.UIService.ShowExpiredSubscriptionMessage();

                return;
            }

            var repository = new RepositoryEntity();
            // The ID is set before the dialog so the saved row can be found again after the list
            // reloads.
            repository.ID = Guid.NewGuid();

            var result2 = DialogHelper.RunSheetForController(new RepositoryInfoViewController(new RepositoryEntityModel(repository)));

            if (result2 != DialogResult.OK)
            {
                return;
            }

            var res = SecurityManager.SaveRepository(repository);
            var process = ProcessSaveRepository(repository, res);

            // The list is reloaded even when saving failed; the new row is then located by ID and
            // selected, and if it is absent the selection stays as RefreshDataList left it.
            RefreshDataList(true);

            var indexSelected = ListModel.ContentArray.ToManagedArray<NSRepositoryEntity>().FirstOrDefault(c => c.Repository.Repository.ID == repository.ID);

            if (indexSelected != null)
            {
                arrayList.SelectedObjects = new[] { indexSelected };
            }
        }

        private void cmdEdit_OnClick(object sender, EventArgs e)
        {
            var selectedItem = SelectedItem;

            if (selectedItem == null)
            {
                return;
            }

            // The dialog edits a clone, so cancelling leaves the listed entity untouched; only the
            // clone is saved.
            selectedItem = (RepositoryEntity)selectedItem.Clone();
            var result = DialogHelper.RunSheetForController(new RepositoryInfoViewController(new RepositoryEntityModel(selectedItem)));

            if (result != DialogResult.OK)
            {
                return;
            }

            var res = SecurityManager.SaveRepository(selectedItem);
            var process = ProcessSaveRepository(selectedItem, res);

            RefreshDataList(true);
        }

        private void cmdRefresh_OnClick(object sender, EventArgs e)
        {
            RefreshDataList(true);
        }

        /// <summary>
        /// A non-empty repository goes through the delete confirmation sheet, where the user
        /// chooses to clear its sessions or transfer them to another repository; an empty one only
        /// gets a simple yes/no question.
        /// </summary>
        private void cmdRemove_OnClick(object sender, EventArgs e)
        {
            var repository = SelectedItem;

            if (repository == null)
            {
                return;
            }

            Guid? repositoryToTransferID = null;

            if (!SecurityManager.IsRepositoryEmpty(repository.ID))
            {
                var controller = new DeleteRepositoryConfirmationViewController(SecurityManager, repository);

                var result = DialogHelper.RunSheetForController(controller);

                // Cancel on the confirmation sheet aborts before any question or deletion.
                if (result == DialogResult.Cancel)
                {
                    return;
                }


                // Each action asks its own yes/no question; if Action matches neither case,
                // deletion goes ahead with no transfer target and no further question.
                switch (controller.Action)
                {
                    case RepositoryDeleteAction.Clear:
                        if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheRepositoryXAndAllOfItsSessions, repository.Name)) == DialogResult.No)
                        {
                            return;
                        }

                        break;

                    case RepositoryDeleteAction.Transfert:
                        {
                            // The transfer target comes from the repository chosen in the
                            // confirmation sheet and is passed to DeleteRepository.
                            repositoryToTransferID = controller.SelectedRepository.Repository.ID;

                            if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheRepositoryXAndTransferTheSessionsToY, repository.Name, controller.SelectedRepository.Name)) == DialogResult.No)
                            {
                                return;
                            }

                            break;
                        }
                }
            }
            else if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheRepositoryX, repository.Name)) == DialogResult.No)
            {
                return;
            }

            // The deletion is logged only when DeleteRepository reports success, but the list is
            // reloaded either way.
            if (SecurityManager.DeleteRepository(repository.ID, repositoryToTransferID))
            {
                SecurityManager.LogRepositoryDeleted(repository);
            }

            RefreshDataList(true);
        }

        /// <summary>
        /// Both menu items share EditRepositoryPermissions; only the flag differs.
        /// </summary>
        private void cmdAssignRoles_OnClick(object sender, EventArgs e)
        {
            EditRepositoryPermissions(false);
        }

        private void cmdAssignUsers_OnClick(object sender, EventArgs e)
        {
            EditRepositoryPermissions();
        }

        /// <summary>
        /// Disposes each outlet that is still set and nulls it, so repeated calls are harmless.
        /// </summary>
        private void releaseDesigner()
        {
            if (acList != null)
            {
                acList.Dispose();
                acList = null;
            }
            if (tvList != null)
            {
                tvList.Dispose();
                tvList = null;
            }
            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        /// <summary>
        /// Wraps each RepositoryEntity in an NSObject so the NSArrayController can hold and bind to
        /// it; SelectedItem unwraps it through Repository.Repository.
        /// </summary>
        private class NSRepositoryEntity : NSObject
        {
            public RepositoryEntityModel Repository
            {
                get;
                private set;
            }

            public NSRepositoryEntity(RepositoryEntity repo)
            {
                // A new RepositoryEntityModel is created around the entity once per row, each time
                // the list is rebuilt.
                Repository = new RepositoryEntityModel(repo);
            }

            /// <summary>
            /// Exposes the wrapped model to the bindings under the key "contentObject"; it returns
            /// the same instance as Repository.
            /// </summary>
            [Export("contentObject")]
            public RepositoryEntityModel ContentObject
            {
                get { return Repository; }
            }
        }
    }
}
