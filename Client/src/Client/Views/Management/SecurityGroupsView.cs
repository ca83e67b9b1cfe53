/*
 * Shows the security manager's groups in a searchable list sorted by name, and lets the user add,
 * edit, delete and assign users to them. Each group is held twice: in groupInfosList and as a row
 * of storeSecurityGroups. A filter model, driven by the visible column, and a sort model wrap the
 * store before the tree view sees it. Changes go through RefreshSecurityGroups, which reloads both
 * copies from the manager and reselects the previous group by name. Adding and editing share one
 * dialog path, and a newly added group then opens the user-assignment window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Translations;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Client.Views.Management
{
    public class SecurityGroupsView : Box
    {
        /// <summary>
        /// Column indexes in storeSecurityGroups, whose rows are appended as icon (0), name (1),
        /// description (2), the entity itself (3) and a visible flag (4) that the filter model
        /// reads.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 1;
        private const int MODEL_ITEM_COLUMN_ID = 3;
        private const int MODEL_VISIBLE_COLUMN_ID = 4;

#pragma warning disable 649

        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly Button butEditSecurityGroup;
        [Builder.Object] private readonly Button butAssignUserAccess;
        [Builder.Object] private readonly Button butDeleteSecurityGroup;
        [Builder.Object] private readonly TreeView tvSecurityGroupList;
        [Builder.Object] private readonly TreeModelFilter filteredModel;
        [Builder.Object] private readonly ListStore storeSecurityGroups;
        [Builder.Object] private readonly CellRendererText cellDescription;

#pragma warning restore 649

        private readonly TreeModelSort sortedModel;
        private readonly ISecurityManager manager;
        /// <summary>
        /// AddToList puts the same entity object in this list and in the store row, so entities
        /// read back from the view are the ones held here.
        /// </summary>
        readonly SortableBindingList<GroupInfoEntity> groupInfosList = new SortableBindingList<GroupInfoEntity>();

        public SecurityGroupsView(ISecurityManager manager)
            : this(manager, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Builder objects must be connected before any field is used. Groups are then loaded, the
        /// filter is pointed at the visible column and wrapped in a name-sorted model, and only
        /// then is the store filled.
        /// </summary>
        private SecurityGroupsView(ISecurityManager manager, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.manager = manager;

            cellDescription.Ellipsize = Pango.EllipsizeMode.End;

            FillLists(groupInfosList);

            if (tvSecurityGroupList.Model is TreeModelFilter treeModelFilter)
            {
                treeModelFilter.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
            }

            // From here on, iterators taken from tvSecurityGroupList.Model refer to sorted,
            // filtered rows, while FilterGroupInfos walks the raw store.
            sortedModel = new TreeModelSort(filteredModel);
            tvSecurityGroupList.Model = sortedModel;
            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            // ToArray takes a snapshot before LoadList clears groupInfosList, and that snapshot is
            // what gets re-added to both the list and the store.
            LoadList(groupInfosList.ToArray());

            SelectFirstGroupInfo();
        }

        private bool IsGroupInfoSelected()
        {
            return tvSecurityGroupList.Selection.GetSelected(out _);
        }

        /// <summary>
        /// New rows start visible until the next FilterGroupInfos pass recomputes the flag.
        /// </summary>
        private void AddToList(GroupInfoEntity item)
        {
            groupInfosList.Add(item);
            storeSecurityGroups.AppendValues(item.SmallImage.ToPixbuf(), item.Name, item.Description, item, true);
        }

        /// <summary>
        /// Clears both the store and the list and rebuilds them from the given items; a null array
        /// leaves both empty.
        /// </summary>
        private void LoadList(GroupInfoEntity[] groupInfoListItems)
        {
            if (groupInfosList == null)
            {
                return;
            }

            storeSecurityGroups.Clear();
            groupInfosList.Clear();

            groupInfoListItems?.ForEach(AddToList);
        }

        /// <summary>
        /// Appends without clearing, so callers that reload must clear the list first; a null
        /// result from the manager adds nothing.
        /// </summary>
        private void FillLists(SortableBindingList<GroupInfoEntity> source)
        {
            var groupInfoListItems = manager.GetAllGroupInfos() ?? new GroupInfoEntity[0];

            foreach (var groupInfo in groupInfoListItems)
            {
                source.Add(groupInfo);
            }
        }

        /// <summary>
        /// Rewrites the visible flag of every store row, and the filter model then shows only rows
        /// flagged true. An empty search box makes all rows visible, and returning false from the
        /// callback keeps the walk going.
        /// </summary>
        private void FilterGroupInfos()
        {
            storeSecurityGroups.Foreach((model, path, iter) =>
            {
                if (string.IsNullOrEmpty(txtSearch.Text))
                {
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, true);
                }
                else
                {
                    var columnValue = (GroupInfoEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    // The match ignores case on name or description. A null Description matches
                    // nothing.
                    var isVisible = columnValue.Name.ToUpper().Contains(txtSearch.Text.ToUpper()) ||
                                    (columnValue.Description ?? string.Empty).ToUpper().Contains(txtSearch.Text.ToUpper());

                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, isVisible);
                }

                return false;
            });
            
            // If no row is selected after filtering, the first visible row is selected so the
            // action buttons have a target whenever rows remain.
            if (!IsGroupInfoSelected())
            {
                SelectFirstGroupInfo();
            }
        }

        /// <summary>
        /// Selects and scrolls to the first sorted, filtered row whose name equals groupName
        /// exactly. A null name returns at once without refiltering, and a name that is not found
        /// selects nothing, so the closing FilterGroupInfos falls back to the first row.
        /// </summary>
        private void SelectGroupInfo(string groupName)
        {
            if (groupName == null)
            {
                return;
            }

            if (tvSecurityGroupList.Model.GetIterFirst(out var treeIter))
            {
                do
                {
                    var name = (string)tvSecurityGroupList.Model.GetValue(treeIter, MODEL_NAME_COLUMN_ID);
                    if (name == groupName)
                    {
                        tvSecurityGroupList.Selection.SelectIter(treeIter);
                        tvSecurityGroupList.ScrollToCell(tvSecurityGroupList.Model.GetPath(treeIter), null, true, 0, 0);
                        break;
                    }
                } while (tvSecurityGroupList.Model.IterNext(ref treeIter));
            }

            FilterGroupInfos();
        }

        private void SelectFirstGroupInfo()
        {
            if (tvSecurityGroupList.Model.GetIterFirst(out var treeIter))
            {
                tvSecurityGroupList.Selection.SelectIter(treeIter);
            }
        }

        /// <summary>
        /// Returns false only for Failed, after showing an error. Added and Edited are logged, and
        /// any other result counts as success without a log entry.
        /// </summary>
        private bool ProcessSaveGroup(GroupInfoEntity groupInfo, SaveDataRowResult saveDataRowResult)
        {
            switch (saveDataRowResult)
            {
                case SaveDataRowResult.Failed:
                    UIManager.ShowErrorMessage(MsgResources.UnableToSaveGroup);
                    return false;                    
                case SaveDataRowResult.Added:
                    manager.LogGroupAdded(groupInfo);
                    break;
                case SaveDataRowResult.Edited:
                    manager.LogGroupEdited(groupInfo);
                    break;
            }

            return true;
        }

        /// <summary>
        /// The finally block reloads the list and destroys the window even if Run throws.
        /// </summary>
        private void AssignUserGroupInfo(GroupInfoEntity groupInfo)
        {
            if (groupInfo == null)
            {
                return;
            }
            
            var window = new Windows.Management.SecurityGroupInfoAssignWindow(manager, groupInfo);

            try
            {
                window.Run();
            }
            finally
            {
                RefreshSecurityGroups(true);
                window.Destroy();
            }
        }

        /// <summary>
        /// Saves only when the dialog returns OK; any other response just destroys the window. The
        /// list is refreshed at the end whether or not saving succeeded.
        /// </summary>
        private void EditOrAddGroupInfo(GroupInfoEntity groupInfo)
        {
            if (groupInfo == null)
            {
                return;
            }

            var window = new Windows.Management.SecurityGroupInfoWindow(manager, groupInfo);

            if (window.Run() != (int)ResponseType.Ok)
            {
                window.Destroy();
                return;
            }

            window.Destroy();

            var ret = manager.SaveGroupInfo(groupInfo);

            if (ProcessSaveGroup(groupInfo, ret))
            {
                // An edited group came from the store, whose rows hold the same objects as
                // groupInfosList, so only a new entity from OnAdd fails this check and takes the
                // add-then-assign path.
                if (!groupInfosList.Contains(groupInfo))
                {
                    groupInfosList.Add(groupInfo);
                    RefreshSecurityGroups(true);
                    SelectGroupInfo(groupInfo.Name);

                    AssignUserGroupInfo(groupInfo);
                }
            }

            RefreshSecurityGroups(true);
        }

        /// <summary>
        /// The deletion is logged only when the manager reports success, but the entity is removed
        /// from the list and the view reloaded either way, ending with the first row selected.
        /// </summary>
        private void DeleteGroupInfo(GroupInfoEntity groupInfo)
        {
            if (groupInfo == null)
            {
                return;
            }

            if (!UIManager.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteTheGroupX, groupInfo.Name)))
            {
                return;
            }

            if (manager.DeleteGroupInfo(groupInfo.ID.ToGuid()))
            {
                manager.LogGroupDeleted(groupInfo);
            }

            groupInfosList.Remove(groupInfo);
            RefreshSecurityGroups(true);
            SelectFirstGroupInfo();
        }

        /// <summary>
        /// Does nothing unless the current user has Edit rights on the data source. The selected
        /// name is read before the reload because clearing the store drops the selection. Every
        /// call reloads, except when forceRefresh is false and useCache is true; then the current
        /// rows are kept and only the reselection runs.
        /// </summary>
        private void RefreshSecurityGroups(bool forceRefresh, bool useCache = false)
        {
            if (!SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.Edit))
            {
                return;
            }

            if (forceRefresh)
            {
                ConnectionManager.ResetCache();
            }

            var groupInfoName = GetSelectedGroupInfo()?.Name;

            if (forceRefresh || !useCache || groupInfosList == null)
            {
                groupInfosList?.Clear();
                FillLists(groupInfosList);
                LoadList(groupInfosList?.ToArray());
            }

            SelectGroupInfo(groupInfoName);
        }

        #region Events
        
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnAdd(object sender, EventArgs args)
        {
            // An empty entity is not in groupInfosList, so EditOrAddGroupInfo treats it as an
            // addition.
            EditOrAddGroupInfo(new GroupInfoEntity { });
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnEdit(object sender, EventArgs args)
        {
            EditOrAddGroupInfo(GetSelectedGroupInfo());
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnAssign(object sender, EventArgs args)
        {
            AssignUserGroupInfo(GetSelectedGroupInfo());
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnDelete(object sender, EventArgs args)
        {
            DeleteGroupInfo(GetSelectedGroupInfo());
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnRefresh(object sender, EventArgs args)
        {
            // SelectGroupInfo reapplies the filter only when a group was selected before the
            // refresh, so this call covers the case where nothing was selected.
            RefreshSecurityGroups(true);
            FilterGroupInfos();
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            EditOrAddGroupInfo(GetSelectedGroupInfo());
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnFilterTextChanged(object sender, EventArgs args)
        {
            FilterGroupInfos();
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnSelectionChanged(object sender, EventArgs args)
        {
            // All three buttons act on the selected group, so they are enabled only while a row is
            // selected.
            butEditSecurityGroup.Sensitive = butAssignUserAccess.Sensitive = butDeleteSecurityGroup.Sensitive = IsGroupInfoSelected();
        }

        #endregion

        /// <summary>
        /// The model reported by the selection is the sort model, so the iterator reads the entity
        /// column directly; null when nothing is selected.
        /// </summary>
        private GroupInfoEntity GetSelectedGroupInfo()
        {
            if (tvSecurityGroupList.Selection.GetSelected(out var model, out var iter))
            {
                return (GroupInfoEntity)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
            }

            return null;
        }

    }
}
