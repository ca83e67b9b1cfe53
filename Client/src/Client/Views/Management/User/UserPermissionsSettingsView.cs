/*
 * Edits which security groups a user may view, add to, edit and delete from, and turns those
 * choices into the user's custom security XML. On load, each group from the manager becomes a
 * store row. Groups the user belongs to are marked viewable and given add, edit and delete unless
 * the stored deny lists or the user's global rights say otherwise. Toggles change only the store;
 * Save copies the checkbox columns back into the entities and writes the deny lists.
 * UserGroupInfos reads those entity flags, and OptionChanged lets callers push the user type and
 * global rights that drive pane visibility and checkbox sensitivity.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Interfaces;
using Client.Translations;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;

namespace Client.Views.Management.User
{
    public class UserPermissionsSettingsView : Grid, ISettingPage, IOptionChangeAware
    {
        /// <summary>
        /// Store columns are icon (0), name (1), the four right checkboxes (2 to 5), the entity
        /// (6), and one sensitivity flag for each of the add, edit and delete checkboxes (7 to 9).
        /// </summary>
        private const int MODEL_COLUMN_CAN_VIEW = 2;
        private const int MODEL_COLUMN_CAN_ADD = 3;
        private const int MODEL_COLUMN_CAN_EDIT = 4;
        private const int MODEL_COLUMN_CAN_DELETE = 5;
        private const int MODEL_COLUMN_VALUE = 6;
        private const int MODEL_COLUMN_IS_ADD_SENSITIVE = 7;
        private const int MODEL_COLUMN_IS_EDIT_SENSITIVE = 8;
        private const int MODEL_COLUMN_IS_DELETE_SENSITIVE = 9;

#pragma warning disable 649

        [Builder.Object] private readonly Frame framePermissions;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowAdmin;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowGroups;
        [Builder.Object] private readonly ScrolledWindow scrolledWindowGroupsSimplified;
        [Builder.Object] private readonly Box boxAdmin;
        [Builder.Object] private readonly CheckButton chkUseSimplifiedSecurity;
        [Builder.Object] private readonly TreeView tvGroups;
        [Builder.Object] private readonly TreeView tvGroupsSimplified;
        [Builder.Object] private readonly ListStore storeGroups;
#pragma warning restore 649

        private readonly UserEntity user;
        private readonly ISecurityManager manager;
        private readonly List<System.Guid> userGroupInfoList = new List<System.Guid>();
        /// <summary>
        /// Reparsed from user.UserSecurity in LoadSettings and again at the start of every Save.
        /// </summary>
        private CustomSecurity customSecurity = null;
        /// <summary>
        /// Starts as Administrator or User from IsAdministrator; any other type can only arrive
        /// through OptionChanged.
        /// </summary>
        private UserType currentUserType;
        /// <summary>
        /// Global add, edit and delete rights, seeded from the user and updated through
        /// OptionChanged; they feed both the deny lists and checkbox sensitivity.
        /// </summary>
        private bool canAddChecked;
        private bool canEditChecked;
        private bool canDeleteChecked;

        public UserPermissionsSettingsView(UserEntity user, ISecurityManager manager, IEnumerable<System.Guid> userGroupInfos) : this(user, manager, userGroupInfos, BuilderHelper.CreateBuilder())
        {
        }

        /// <summary>
        /// Type, rights and group IDs are captured before LoadSettings, which uses them to preset
        /// each row. SetControlStates runs last to fill the sensitivity columns that LoadSettings
        /// appends as false.
        /// </summary>
        private UserPermissionsSettingsView(UserEntity user, ISecurityManager manager, IEnumerable<System.Guid> userGroupInfos, Builder builder) : base(builder.GetRawOwnedObject("MainWidget"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.user = user;
            this.manager = manager;

            currentUserType = user.UserSecurity.IsAdministrator ? UserType.Administrator : UserType.User;
            canAddChecked = user.UserSecurity.CanAdd;
            canEditChecked = user.UserSecurity.CanEdit;
            canDeleteChecked = user.UserSecurity.CanDelete;

            userGroupInfoList.AddRange(userGroupInfos);

            boxAdmin.Add(new InfoTextView { Text = UIResources.lblGroupsAreOnlyAvailableIfTheUserIsNotAnAdministrator });

            LoadSettings();
            SetControlStates();
        }

        public System.Guid[] UserGroupInfos
        {
            get
            {
                // An administrator is reported with no groups.
                if (currentUserType == UserType.Administrator)
                {
                    return new System.Guid[] { };
                }

                // Reads the flags on the entities, not the store's checkbox columns, so toggles
                // made since loading show up here only after Save has copied them back.
                var groups = new List<GroupInfoEntity>();

                storeGroups.Foreach((model, path, iter) =>
                {
                    if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is GroupInfoEntity groupInfo))
                    {
                        return false;
                    }

                    groups.Add(groupInfo);

                    return false;
                });

                
                // In simplified mode only View counts; otherwise a group holding any of the four
                // rights is included.
                var groupIds = chkUseSimplifiedSecurity.Active
                    ? groups.ToArray().Where(g => g.View).Select(g => g.ID).ToArray()
                    : groups.ToArray().Where(g => g.View || g.Add || g.Edit || g.Delete).Select(g => g.ID).ToArray();

                return groupIds;
            }
        }

        public bool Save()
        {
            customSecurity = user.UserSecurity.GetCustomSecurityObject();

            #region Security

            var groups = new List<GroupInfoEntity>();

            // Copies each row's checkbox values into its entity. Rows whose entity column does not
            // hold a GroupInfoEntity are skipped.
            storeGroups.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, MODEL_COLUMN_VALUE) is GroupInfoEntity groupInfo))
                {
                    return false;
                }

                groupInfo.View = (bool)storeGroups.GetValue(iter, MODEL_COLUMN_CAN_VIEW);
                groupInfo.Add = (bool)storeGroups.GetValue(iter, MODEL_COLUMN_CAN_ADD);
                groupInfo.Edit = (bool)storeGroups.GetValue(iter, MODEL_COLUMN_CAN_EDIT);
                groupInfo.Delete = (bool)storeGroups.GetValue(iter, MODEL_COLUMN_CAN_DELETE);

                groups.Add(groupInfo);

                return false;
            });

            customSecurity.DenyAdd = SaveDenyList(g => !g.Add, canAddChecked, groups.ToArray());
            customSecurity.DenyEdit = SaveDenyList(g => !g.Edit, canEditChecked, groups.ToArray());
            customSecurity.DenyDelete = SaveDenyList(g => !g.Delete, canDeleteChecked, groups.ToArray());

            #endregion

            // The rebuilt object is serialised back into the user, and Save reports success in
            // every case.
            user.UserSecurity.CustomSecurity = customSecurity.ToXml();

            return true;
        }

        /// <summary>
        /// Handles only the four names below and ignores a value of the wrong type. Each accepted
        /// change reruns SetControlStates but does not recompute the rows' checkbox values.
        /// </summary>
        public void OptionChanged(string optionName, object option)
        {
            switch (optionName)
            {
                case "UserType":
                    if (option is UserType userType)
                    {
                        currentUserType = userType;
                        SetControlStates();
                    }                    
                    break;
                case "CanAdd":
                    if (option is bool canAdd)
                    {
                        canAddChecked = canAdd;
                        SetControlStates();
                    }
                    break;
                case "CanEdit":
                    if (option is bool canEdit)
                    {
                        canEditChecked = canEdit;
                        SetControlStates();
                    }
                    break;
                case "CanDelete":
                    if (option is bool canDelete)
                    {
                        canDeleteChecked = canDelete;
                        SetControlStates();
                    }
                    break;
            }
        }
        
        private void LoadSettings()
        {
            customSecurity = user.UserSecurity.GetCustomSecurityObject();

            #region Security

            // Groups are appended in name order.
            var allGroups = manager.GetAllGroupInfos().OrderBy(g => g.Name);

            foreach (var groupInfo in allGroups)
            {
                // For a group the user belongs to, View is forced on. Each other right is on only
                // when IsDenied does not report the group for that list and the matching global
                // right is set. Other groups keep whatever flags the manager returned.
                if (userGroupInfoList.IndexOf(groupInfo.ID) > -1)
                {
                    groupInfo.View = true;
                    groupInfo.Add = !SecurityManager.IsDenied(groupInfo.ID, currentUserType == UserType.Administrator, customSecurity.DenyAdd) && canAddChecked;
                    groupInfo.Edit = !SecurityManager.IsDenied(groupInfo.ID, currentUserType == UserType.Administrator, customSecurity.DenyEdit) && canEditChecked;
                    groupInfo.Delete = !SecurityManager.IsDenied(groupInfo.ID, currentUserType == UserType.Administrator, customSecurity.DenyDelete) && canDeleteChecked;
                }

                storeGroups.AppendValues(groupInfo.SmallImage.ToPixbuf(), groupInfo.Name, groupInfo.View, groupInfo.Add, groupInfo.Edit, groupInfo.Delete, groupInfo, false, false, false);
            }

            chkUseSimplifiedSecurity.Active = customSecurity.IsSimplifiedSecurity;

            #endregion
        }

        /// <summary>
        /// Simplified mode writes no deny lists at all. Otherwise a group is listed only if it is
        /// viewable and either the global right is off or deny reports that it lacks the right.
        /// With canAddChecked true, a viewed group with Add unchecked is denied and one with Add
        /// checked is not; with canAddChecked false, every viewed group is denied. Unviewed groups
        /// never appear.
        /// </summary>
        private string[] SaveDenyList(DenyDelegate deny, bool enabled, GroupInfoEntity[] groupInfos)
        {
            if (chkUseSimplifiedSecurity.Active)
            {
                return new string[] {};
            }

            if (groupInfos.IsNullOrEmpty())
            {
                return new string[] { };
            }

            return groupInfos.Where(g => g.View && (!enabled || deny(g))).Select(g => g.ID.ToString()).ToArray();
        }

        /// <summary>
        /// A checkbox is sensitive unless the user is an Auditor, and for a Restricted user it also
        /// needs the matching global right. For example, a Restricted user with CanEdit off gets
        /// every Edit box greyed out.
        /// </summary>
        private void SetControlStates()
        {
            var localUserType = currentUserType;
            
            storeGroups.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_IS_ADD_SENSITIVE, localUserType != UserType.Auditor && (localUserType != UserType.Restricted || canAddChecked));
                model.SetValue(iter, MODEL_COLUMN_IS_EDIT_SENSITIVE, localUserType != UserType.Auditor && (localUserType != UserType.Restricted || canEditChecked));
                model.SetValue(iter, MODEL_COLUMN_IS_DELETE_SENSITIVE, localUserType != UserType.Auditor && (localUserType != UserType.Restricted || canDeleteChecked));
                return false;
            });
            
            // Administrators see only the admin pane. Others see the permissions frame with either
            // the full or the simplified grid, chosen by the checkbox.
            scrolledWindowAdmin.Visible = localUserType == UserType.Administrator;
            scrolledWindowGroups.Visible = localUserType != UserType.Administrator && !chkUseSimplifiedSecurity.Active;
            scrolledWindowGroupsSimplified.Visible = localUserType != UserType.Administrator && chkUseSimplifiedSecurity.Active;
            framePermissions.Visible = localUserType != UserType.Administrator;
        }

        #region Events

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnUseSimplifiedSecurity(object sender, System.EventArgs args)
        {
            // Switching mode only swaps the visible grid; the row values stay as they are.
            SetControlStates();
        }
        
        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnToggleView(object sender, ToggledArgs args)
        {

            if (!storeGroups.GetIterFromString(out var itr, args.Path))
            {
                return;
            }

            if (!(storeGroups.GetValue(itr, MODEL_COLUMN_CAN_VIEW) is bool canView))
            {
                return;
            }

            storeGroups.SetValue(itr, MODEL_COLUMN_CAN_VIEW, !canView);

            // canView holds the value before the toggle. Turning View off clears the other three
            // rights. Turning it on grants all three in simplified mode only; in full mode it
            // leaves them unchanged.
            if (canView)
            {
                storeGroups.SetValue(itr, MODEL_COLUMN_CAN_ADD, false);
                storeGroups.SetValue(itr, MODEL_COLUMN_CAN_EDIT, false);
                storeGroups.SetValue(itr, MODEL_COLUMN_CAN_DELETE, false);
            }
            else
            {
                if (chkUseSimplifiedSecurity.Active)
                {
                    storeGroups.SetValue(itr, MODEL_COLUMN_CAN_ADD, true);
                    storeGroups.SetValue(itr, MODEL_COLUMN_CAN_EDIT, true);
                    storeGroups.SetValue(itr, MODEL_COLUMN_CAN_DELETE, true);
                }
            }
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnToggleAdd(object sender, ToggledArgs args)
        {
            if (!storeGroups.GetIterFromString(out var itr, args.Path))
            {
                return;
            }

            if (!(storeGroups.GetValue(itr, MODEL_COLUMN_CAN_ADD) is bool canAdd))
            {
                return;
            }

            // The toggle applies in both directions, and View is set either way, so unchecking Add
            // leaves the group viewable.
            storeGroups.SetValue(itr, MODEL_COLUMN_CAN_ADD, !canAdd);

            /* set the column view to true */
            storeGroups.SetValue(itr, MODEL_COLUMN_CAN_VIEW, true);
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnToggleEdit(object sender, ToggledArgs args)
        {
            if (!storeGroups.GetIterFromString(out var itr, args.Path))
            {
                return;
            }

            if (!(storeGroups.GetValue(itr, MODEL_COLUMN_CAN_EDIT) is bool canEdit))
            {
                return;
            }

            // Same rule as Add: View stays on even when Edit is unchecked.
            storeGroups.SetValue(itr, MODEL_COLUMN_CAN_EDIT, !canEdit);

            /* set the column view to true */
            storeGroups.SetValue(itr, MODEL_COLUMN_CAN_VIEW, true);
        }

        // ReSharper disable once UnusedMember.Local
        // ReSharper disable once UnusedParameter.Local
        private void OnToggleDelete(object sender, ToggledArgs args)
        {
            if (!storeGroups.GetIterFromString(out var itr, args.Path))
            {
                return;
            }

            if (!(storeGroups.GetValue(itr, MODEL_COLUMN_CAN_DELETE) is bool canDelete))
            {
                return;
            }

            // Same rule as Add: View stays on even when Delete is unchecked.
            storeGroups.SetValue(itr, MODEL_COLUMN_CAN_DELETE, !canDelete);

            /* set the column view to true */
            storeGroups.SetValue(itr, MODEL_COLUMN_CAN_VIEW, true);
        }

        #endregion
        
        /// <summary>
        /// Returns true when a group counts as lacking one right; Save passes lambdas that test the
        /// Add, Edit or Delete flag.
        /// </summary>
        private delegate bool DenyDelegate(GroupInfoEntity entity);
    }
}
