/*
 * Dialog that edits one security group's per-user rights (view, add, edit, delete) and sends them
 * back through ISecurityManager on OK. The constructor fetches the group's assignments sorted by
 * name, then fills storeUsers and assignmentsList side by side so that each row holds the same
 * SecurityGroupAssignment object it shows. Every change, whether from a checkbox toggle or a bulk
 * button, goes through ModifyAssignmentRight, which flips both the store cell and the object's
 * flag so the two stay equal. The toggle handlers keep one rule: add, edit and delete each imply
 * view, and losing view clears them. Administrator rows are never changed.
 */
namespace Client.Windows.Management {
    using Client.Helpers;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.RemoteDesktopManager.Helpers;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Gdk;
    using GLib;
    using Gtk;
    using System;
    using System.Linq;
    using UI = Gtk.Builder.ObjectAttribute;
    
    
    public class SecurityGroupInfoAssignWindow : BaseModalDialog {
        
        /// <summary>
        /// Store column indexes for the four rights and the row's assignment object; they must
        /// match the value order in AddToList.
        /// </summary>
        private const int MODEL_VIEW_COLUMN_ID = 3;
        
        private const int MODEL_ADD_COLUMN_ID = 4;
        
        private const int MODEL_EDIT_COLUMN_ID = 5;
        
        private const int MODEL_DELETE_COLUMN_ID = 6;
        
        private const int MODEL_ITEM_COLUMN_ID = 7;
        
        [UI] private readonly Gtk.Entry txtName = null;
        
        [UI] private readonly Gtk.TreeView tvUsersList = null;
        
        [UI] private readonly Gtk.ListStore storeUsers = null;
        
        /// <summary>
        /// Assignments in the same order as the rows; this is the list OnOk sends to the manager.
        /// </summary>
        private SortableBindingList<SecurityGroupAssignment> assignmentsList = new SortableBindingList<SecurityGroupAssignment>();

        private readonly GroupInfoEntity groupInfo;
        
        private ISecurityManager manager;

        public SecurityGroupInfoAssignWindow(ISecurityManager manager, GroupInfoEntity groupInfo) : 
            this(manager, groupInfo, BuilderHelper.CreateBuilder())
        {
        }

        private SecurityGroupInfoAssignWindow(ISecurityManager manager, GroupInfoEntity groupInfo, Gtk.Builder builder) :
            base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.manager = manager;
            this.groupInfo = groupInfo;
            this.txtName.Text = this.groupInfo.Name;
            this.FillLists(this.assignmentsList);
            // ToArray takes a snapshot because LoadList clears assignmentsList before refilling it
            // through AddToList; passing the live list would leave nothing to add.
            this.LoadList(this.assignmentsList.ToArray());
            this.SelectFirstGroupInfo();
        }

        private void AddToList(SecurityGroupAssignment item)
        {
            this.assignmentsList.Add(item);

            // Columns: 0 item image, 1 name, 2 success icon for administrators, 3 to 6 the four
            // rights, 7 the assignment itself, 8 true for non-administrators.
            storeUsers.AppendValues(
                item.Image.ToPixbuf(),
                item.Name,
                item.IsAdministrator ? ImageResources.StatusSuccessSmall.ToPixbuf() : null,
                item.View,
                item.Add,
                item.Edit,
                item.Delete,
                item,
                !item.IsAdministrator
            );
        }

        private void LoadList(SecurityGroupAssignment[] groupAssignmentListItems)
        {
            if (assignmentsList == null) return;

            storeUsers.Clear();

            this.assignmentsList.Clear();

            // Each item is added back to assignmentsList as its row is appended, so both keep the
            // same order.
            if (groupAssignmentListItems != null) groupAssignmentListItems.ForEach(this.AddToList);
        }

        private void FillLists(SortableBindingList<SecurityGroupAssignment> source)
        {
            // Sorted by name so the rows appear alphabetically.
            foreach (var item in manager.GetSecurityGroupAssignments(groupInfo.ID).OrderBy(e => e.Name).ToArray())
            {
                source.Add(item);
            }
        }

        private void SelectFirstGroupInfo()
        {
            if (storeUsers.GetIterFirst(out var iter))
            {
                this.tvUsersList.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// Toggles only the rights that are off, so all four end up on; for an administrator
        /// nothing changes.
        /// </summary>
        private void OnAddRights(object sender, EventArgs args)
        {
            var assignment = GetSelectedAssignment();
            if (assignment == null) return;

            if (!assignment.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);
            }
            
            if (!assignment.Add)
            {
                ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, assignment);
            }
            
            if (!assignment.Edit)
            {
                ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, assignment);  
            }

            if (!assignment.Delete)
            {
                ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, assignment);
            }
        }

        /// <summary>
        /// Turns all four rights off by toggling only those currently on.
        /// </summary>
        private void OnRemoveRights(object sender, EventArgs args)
        {
            var assignment = GetSelectedAssignment();
            if (assignment == null) return;
            
            if (assignment.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);
            }
            
            if (assignment.Add)
            {
                ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, assignment);
            }
            
            if (assignment.Edit)
            {
                ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, assignment);  
            }

            if (assignment.Delete)
            {
                ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, assignment);
            }
        }

        /// <summary>
        /// Leaves only the view right on: view is toggled only if off, and the others only if on.
        /// </summary>
        private void OnViewOnly(object sender, EventArgs args)
        {
            var assignment = GetSelectedAssignment();
            if (assignment == null) return;

            if (!assignment.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, assignment);
            }
            
            if (assignment.Add)
            {
                ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, assignment);
            }
            
            if (assignment.Edit)
            {
                ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, assignment);  
            }

            if (assignment.Delete)
            {
                ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, assignment);
            }
        }

        /// <summary>
        /// Example: a row with View, Add and Delete on and Edit off; unchecking View turns View
        /// off, then Add and Delete off, and Edit stays off.
        /// </summary>
        private void OnToggleView(object o, ToggledArgs args)
        {
            var item = GetAssignmentFromTreeView(args.Path);
            ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, item);

            if (!item.View && item.Add)
            {
                ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, item);
            }

            if (!item.View && item.Edit)
            {
                ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, item);
            }

            if (!item.View && item.Delete)
            {
                ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, item);
            }
        }

        /// <summary>
        /// Turning add on also turns view on if it was off, while turning add off leaves view
        /// alone; the edit and delete handlers below follow the same rule.
        /// </summary>
        private void OnToggleAdd(object o, ToggledArgs args)
        {
            var item = GetAssignmentFromTreeView(args.Path);
            ModifyAssignmentRight(MODEL_ADD_COLUMN_ID, item);
            
            if (item.Add && !item.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, item);
            }
        }

        private void OnToggleEdit(object o, ToggledArgs args)
        {
            var item = GetAssignmentFromTreeView(args.Path);
            ModifyAssignmentRight(MODEL_EDIT_COLUMN_ID, item);
            
            if (item.Edit && !item.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, item);
            }
        }

        private void OnToggleDelete(object o, ToggledArgs args)
        {
            var item = GetAssignmentFromTreeView(args.Path);
            ModifyAssignmentRight(MODEL_DELETE_COLUMN_ID, item);
            
            if (item.Delete && !item.View)
            {
                ModifyAssignmentRight(MODEL_VIEW_COLUMN_ID, item);
            }
        }

        /// <summary>
        /// Flips one right in the row that shows the assignment and on the object itself. It flips
        /// rather than sets a value, so callers test the current flag before calling.
        /// </summary>
        private void ModifyAssignmentRight(int modelRightColumnId, SecurityGroupAssignment assignment)
        {
            // Administrator rights are fixed, so both the cell and the object are left unchanged.
            if (assignment.IsAdministrator)
            {
                return;
            }

            if (storeUsers.GetIterFirst(out var iter))
            {
                do
                {
                    var item = (SecurityGroupAssignment)storeUsers.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    // The cast to object forces a reference comparison, matching the exact
                    // instance stored in the item column.
                    if ((object)item == assignment)
                    {
                        var right = (bool) storeUsers.GetValue(iter, modelRightColumnId);
                        storeUsers.SetValue(iter, modelRightColumnId, !right);
                        break;
                    }
                } 
                while (storeUsers.IterNext(ref iter));
            }
            
            // The object's flag is flipped separately from the cell; both start from the same
            // values in AddToList, so they stay equal.
            switch (modelRightColumnId)
            {
                case MODEL_VIEW_COLUMN_ID:
                    assignment.View = !assignment.View;
                    break;
                case MODEL_ADD_COLUMN_ID:
                    assignment.Add = !assignment.Add;
                    break;
                case MODEL_EDIT_COLUMN_ID:
                    assignment.Edit = !assignment.Edit;
                    break;
                case MODEL_DELETE_COLUMN_ID:
                    assignment.Delete = !assignment.Delete;
                    break;
            }
        }

        /// <summary>
        /// Finds the row whose path string equals the toggled cell's path, for example "2" for the
        /// third row of this flat list, and returns its assignment, or null if no row matches.
        /// </summary>
        private SecurityGroupAssignment GetAssignmentFromTreeView(string path)
        {
            if (storeUsers.GetIterFirst(out var iter))
            {
                do
                {
                    var uitemPath = storeUsers.GetPath(iter).ToString();
                    if (uitemPath == path)
                    {
                        return (SecurityGroupAssignment)storeUsers.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    }
                } 
                while (storeUsers.IterNext(ref iter));
            }

            return null;
        }

        /// <summary>
        /// Reads the item column from the selection's model, which is the view's model.
        /// </summary>
        private SecurityGroupAssignment GetSelectedAssignment()
        {
            if (tvUsersList.Selection.GetSelected(out var model, out var iter))
            {
                return (SecurityGroupAssignment)model.GetValue(iter, MODEL_ITEM_COLUMN_ID);
            }

            return null;
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Sends the full list, changed or not, together with the group's ID.
            manager.UpdateSecurityGroupUsers(
                groupInfo.ID,
                assignmentsList
            );
            
            this.Respond(ResponseType.Ok);
        }
    }
}
