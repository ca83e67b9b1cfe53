/*
 * Groups tab of the security-management screen. RefreshDataList rebuilds the table from the
 * manager's group list and tries to keep the current selection. The action bar and double-click
 * lead to delete, edit and assign-rights flows. Each flow reads the first selected row, runs a
 * sheet or alert on the view's window, and then saves through SecurityManager and refreshes either
 * this list or the parent view.
 */
using AppKit;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System;
using System.Linq;
using static Daldevel.Utils.ExtensionUtils;
using Client;
using System.Windows.Forms;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    public partial class SecurityManagementGroupsTabViewController : BaseSecurityManagementViewController
    {
        #region Variables

        #endregion

        #region Constructors

        public SecurityManagementGroupsTabViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityManagementGroupsTabViewController(NSCoder coder)
            : base(coder)
        {
        }

        public SecurityManagementGroupsTabViewController(SecurityManagementViewController parent)
            : base(Constants.IdGroupTab, NSBundle.MainBundle, parent)
        {
        }

        #endregion

        #region Properties

        public new SecurityManagementGroupsTabView View
        {
            get
            {
                return (SecurityManagementGroupsTabView)base.View;
            }
        }

        protected override NSArrayController arrayList => acList;
        protected override NSTableView tableViewList => tvList;

        GroupInfoEntity SelectedItem
        {
            get
            {
                // Returns null when there is no array controller or nothing is selected; with
                // several rows selected, only the first one counts.
                if (arrayList == null || arrayList.SelectedObjects == null || arrayList.SelectedObjects.Length == 0)
                    return null;

                // A row that is not a GroupTabConnectionGridNSObject also gives null.
                return (arrayList.SelectedObjects[0] as GroupTabConnectionGridNSObject)?.Group.GroupInfoEntity;
            }
        }
        #endregion

        #region Methods

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            tvList.DoubleClick += DoubleClickHandler;

            abActions.AddActionButton(AddClickHandler, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butAddSecurityGroup);
            // Remove, Edit and Assign bind their enabled state to the array controller's
            // selectionIndexes through HasSelectionTransformer, so they are disabled while no row
            // is selected.
            abActions.AddActionButton(RemoveClickHandler, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.butRemove).Bind(Constants.IsEnabledKey, acList, "selectionIndexes",
                NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            // Edit uses the same handler as a double-click on a row.
            abActions.AddActionButton(DoubleClickHandler, NSImage.ImageNamed(NSImageName.ActionTemplate), UIResources.butEdit).Bind(Constants.IsEnabledKey, acList, "selectionIndexes",
                NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            abActions.AddActionButton(AssignClickHandler, NSImage.ImageNamed(Constants.ImageSecurityAssign), UIResources.butAssignRights).Bind(Constants.IsEnabledKey, acList, "selectionIndexes",
                NSDictionary.FromObjectAndKey(new HasSelectionTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            var btnRefresh = abActions.AddActionButton(RefreshClickHandler, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

            // Rows sort ascending on the key Constants.IdGroupTab.
            arrayList.SortDescriptors = new[] { new NSSortDescriptor(Constants.IdGroupTab, true) };

            arrayList.SelectionIndex = 0;
        }

        public override void RefreshDataList(bool forceRefresh)
        {
            if (forceRefresh)
            {
                // A forced refresh clears ConnectionManager's cache before the groups are read
                // again.
                ConnectionManager.ResetCache();
            }
            var groups = SecurityManager.GetAllGroupInfos();

            // Each group is wrapped in an NSObject so that the array controller and the table
            // columns can bind to it.
            var simpleArrayModel = new SimpleArrayModel { ContentArray = groups.Select(g => new GroupTabConnectionGridNSObject(g)).ToNSMutableArray() };

            // Selection is carried over by row index, not by group. If the list shrinks or
            // reorders, the same index can point at a different group.
            if (ListModel != null)
                simpleArrayModel.SelectionIndexes = ListModel.SelectionIndexes;

            // The controller's selection is read before ListModel is swapped and restored
            // afterwards, because replacing the model can reset it.
            NSIndexSet selectionIndexSet = null;
            if (arrayList != null)
                selectionIndexSet = arrayList.SelectionIndexes;

            ListModel = simpleArrayModel;

            if (selectionIndexSet != null)
                arrayList.SelectionIndexes = selectionIndexSet;

            // ColumnBindings is reassigned on every refresh. AwakeFromNib reads it when it binds
            // the columns, and the DataPropertyName values are the keys the columns bind to.
            ColumnBindings = new[] {
                    new ImageColumnBinding { Name = Constants.IdGroupTab, HeaderText = String.Empty, DataPropertyName = "GroupTabImage", Width = 20},
                    new ColumnBinding { Name = Constants.Name, HeaderText = Daldevel.RemoteDesktopManager.Properties.UIResources.gbName, DataPropertyName = "GroupInfoName", Width = 190},
                    new ColumnBinding { Name = Constants.PasswordText, HeaderText = Daldevel.RemoteDesktopManager.Properties.UIResources.gbDescription, DataPropertyName = "GroupInfoDescription", Width = 300 },
                };
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            // The double-click handler is unhooked only after the base release succeeds. If the
            // base release fails, the method returns false and the handler stays attached.
            tvList.DoubleClick -= DoubleClickHandler;

            return true;
        }

        void AssignGroup()
        {
            var group = SelectedItem;
            if (group == null)
                return;
            var controller = new GroupInfoAssignViewController(new GroupInfoEntityModel(group), SecurityManager);

            // Only an OK result refreshes the parent, which reloads the whole view rather than
            // this tab alone.
            var dialogResult = DialogHelper.RunSheetForController(controller, View.Window);

            if (dialogResult == DialogResult.OK)
            {
                Parent.RefreshData();
            }
        }

        void AssignClickHandler(object sender, EventArgs e)
        {
            if (SelectedItem == null)
                return;
            AssignGroup();
        }

        void RemoveClickHandler(object sender, EventArgs e)
        {
            var group = SelectedItem;
            if (group == null)
                return;
            var dialogResult = DialogHelper.RunAlertForWindow(View.Window, NSAlertStyle.Warning, String.Format(MsgResources.DoYouReallyWantToDeleteTheGroupX, group.Name), Constants.Ok, Constants.Cancel);

            if (dialogResult != DialogResult.OK)
                return;

            // The group is deleted by ID. The deletion is logged and the list is force-refreshed
            // only when the manager reports success; otherwise nothing further happens.
            if (SecurityManager.DeleteGroupInfo(group.ID))
            {
                SecurityManager.LogGroupDeleted(group);
                RefreshDataList(true);
            }
        }

        private void DoubleClickHandler(object sender, EventArgs e)
        {
            var group = SelectedItem;
            if (group == null)
                return;
            // The sheet edits a clone, so the entity shown in the list stays unchanged if the user
            // cancels.
            var clonedGroup = (GroupInfoEntity)group.Clone();
            var controller = new GroupInfoViewController(new GroupInfoEntityModel(clonedGroup));

            var result = DialogHelper.RunSheetForController(controller, View.Window);

            // Only Cancel aborts; any other result goes on to save.
            if (result == DialogResult.Cancel)
                return;

            var saveDataRowResult = SecurityManager.SaveGroupInfo(controller.Model.GroupInfoEntity);
            // Only an Update result counts as success. Add or Fail shows the save error message
            // and leaves the list as it was.
            if (saveDataRowResult == SaveDataRowResult.Update)
            {
                SecurityManager.LogGroupEdited(controller.Model.GroupInfoEntity);
                RefreshDataList(true);
            }
            else
            {
                Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveGroup);
            }
        }

        void RefreshClickHandler(object sender, EventArgs e)
        {
            RefreshDataList(true);
        }

        private bool HandleGroupInfoSave(GroupInfoEntity groupInfoEntity, SaveDataRowResult saveResult)
        {
            switch (saveResult)
            {
                case SaveDataRowResult.Fail:
                    Kernel.UIService.ShowErrorMessage(MsgResources.UnableToSaveGroup);
                    return false;
                case SaveDataRowResult.Add:
                    SecurityManager.LogGroupAdded(groupInfoEntity);
                    break;
                case SaveDataRowResult.Update:
                    SecurityManager.LogGroupEdited(groupInfoEntity);
                    break;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Row object for the table. contentObject and Group return the same model, which is built
        /// once from the entity in the constructor.
        /// </summary>
        class GroupTabConnectionGridNSObject : NSObject
        {
            public GroupTabConnectionGridNSObject(GroupInfoEntity group)
            {
                Group = new GroupInfoEntityModel(group);
            }

            [Export("contentObject")]
            public GroupInfoEntityModel GroupTab
            {
                get
                {
                    return Group;
                }
            }

            public GroupInfoEntityModel Group { get; private set; }

        }
    }
}
