/*
 * Shows server roles as a two-level checkbox tree and lets the user tick roles and add new custom
 * ones. Category rows (Types, Roles and, when any exist, Custom) each hold one child row per role.
 * LoadServerRoles builds the tree and seeds two lists that mirror it: every role name added, and
 * the names currently ticked. Toggling a checkbox updates both the store's active column and the
 * ticked list, and adding a custom role appends a ticked child under the Custom node.
 * ServerFeatureRoles and CustomServerFeatureRoles read the ticked names back, split by the custom
 * flag stored in the tree.
 */
using System;
using System.Collections.Generic;
using Client.Helpers;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Client.Utils;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Client.Windows
{
    public class SelectServerRolesWindow : BaseModalDialog 
    {
        [Builder.Object] private readonly Button butAddCustomRoles;
        [Builder.Object] private readonly Entry txtCustomRole;
        [Builder.Object] private readonly TreeView tvServerRoles;
        [Builder.Object] private readonly TreeStore storeServerRoles;

        /// <summary>
        /// Names currently ticked; AddToList and ModifyServerRoles keep this in step with the
        /// active column.
        /// </summary>
        private readonly List<string> selectedServerFeatureRoles = new List<string>();
        /// <summary>
        /// Every role name added as a child row, in insertion order; the result properties walk
        /// this list so their output keeps that order.
        /// </summary>
        private readonly List<string> availableServerFeatureRoles = new List<string>();
        /// <summary>
        /// The Custom category row, valid only while hasCustom is true; it is created on first
        /// need, so an empty Custom node is never shown.
        /// </summary>
        private TreeIter customIter;
        private bool hasCustom;

        public SelectServerRolesWindow() : this(BuilderHelper.CreateBuilder())
        {
        }
        
        // ReSharper disable twice UnusedMember.Local
        #region Constructors and Destructors

        private const int MODEL_ACTIVE_COLUMN_ID = 0;

        /// <summary>
        /// Column 0 holds the tick state, 1 the role name and 3 the custom flag; column 2 is false
        /// on category rows and true on role rows.
        /// </summary>
        private const int MODEL_NAME_COLUMN_ID = 1;

        private const int MODEL_IS_CUSTOM_COLUMN_ID = 3;

        private SelectServerRolesWindow(Builder builder) :
            base(builder.GetRawOwnedObject("SelectServerRolesWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Ticked names whose tree row is not marked custom, in the order they were added. A name
        /// with no row counts as non-custom, because IsCustom returns false for it.
        /// </summary>
        public string[] ServerFeatureRoles
        {
            get
            {
                var roles = new List<string>();

                foreach (var availableRole in availableServerFeatureRoles)
                {
                    if (IsCustom(availableRole))
                    {
                        continue;
                    }

                    if (selectedServerFeatureRoles.Contains(availableRole))
                    {
                        roles.Add(availableRole);
                    }
                }

                return roles.ToArray();
            }
        }

        /// <summary>
        /// Same walk as ServerFeatureRoles, but keeps only ticked names whose row is marked custom.
        /// </summary>
        public string[] CustomServerFeatureRoles
        {
            get
            {
                var roles = new List<string>();

                foreach (var availableRole in availableServerFeatureRoles)
                {
                    if (!IsCustom(availableRole))
                    {
                        continue;
                    }

                    if (selectedServerFeatureRoles.Contains(availableRole))
                    {
                        roles.Add(availableRole);
                    }
                }

                return roles.ToArray();
            }
        }
        
        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the tree. A built-in role is ticked when its name is in roles, and a custom
        /// role only when it is in customRoles; a null roles or customRoles ticks nothing.
        /// </summary>
        public void LoadServerRoles(List<string> roles, List<string> customRoles, Connection[] allConnections, IEnumerable<ServerFeatureRole> excludedRoles = null)
        {
            selectedServerFeatureRoles.Clear();
            storeServerRoles.Clear();

            // A null exclusion list means every ServerFeatureRole value is shown.
            excludedRoles ??= Array.Empty<ServerFeatureRole>();
            var rolesToBeDisplayed = ((ServerFeatureRole[])Enum.GetValues(typeof(ServerFeatureRole))).Except(excludedRoles);

            // Both category rows are always added, even when every role under one of them is
            // excluded.
            var iterTypes = AddNode(UIResources.lblTypes);
            var iterRoles = AddNode(UIResources.lblRoles);
            
            foreach (var role in rolesToBeDisplayed)
            {
                
                // Relies on enum order: values from Database through RDGateway go under Types, and
                // all others go under Roles.
                if (role is >= ServerFeatureRole.Database and <= ServerFeatureRole.RDGateway)
                {
                    AddToList(role.ToString(), roles?.Contains(role.ToString()) ?? false, false, iterTypes);
                }
                else
                {
                    AddToList(role.ToString(), roles?.Contains(role.ToString()) ?? false, false, iterRoles);
                }
            }
            
            // Custom roles from all connections are offered, but only those in customRoles start
            // ticked. Example: customRoles [Web] and connections holding [Web, Backup] give the
            // rows Web (ticked) and Backup (unticked), and Union drops the duplicate Web.
            var customRolesFromConnections = allConnections.SelectMany(c => c.MetaInformation.CustomServerFeatureRoles ?? Array.Empty<string>()).Distinct();
            var customRolesToDisplay = customRolesFromConnections.Union(customRoles?.ToArray() ?? Array.Empty<string>()).ToList();

            if (customRolesToDisplay.Count > 0)
            {
                customIter = AddNode(UIResources.lblCustom);

                foreach (var role in customRolesToDisplay)
                {
                    AddToList(role, customRoles?.Contains(role) ?? false, true, customIter);
                }

                hasCustom = true;
            }
            
            tvServerRoles.ExpandAll();
        }

        /// <summary>
        /// Top-level category row: unticked, false in the third column and not custom.
        /// </summary>
        private TreeIter AddNode(string title)
        {
            return storeServerRoles.AppendValues(false, title, false, false);
        }

        /// <summary>
        /// The ticked list and the store's active column start from the same isActive value, and
        /// later toggles flip both.
        /// </summary>
        private void AddToList(string serverRole, bool isActive, bool isCustom, TreeIter iter)
        {
            if (isActive)
            {
                this.selectedServerFeatureRoles.Add(serverRole);
            }

            this.availableServerFeatureRoles.Add(serverRole);
            this.storeServerRoles.AppendValues(iter, isActive, serverRole, true, isCustom);
        }

        /// <summary>
        /// Selects and scrolls to a child row with this name; break leaves only the inner loop, so
        /// later categories are still searched.
        /// </summary>
        private void SelectRole(string serverRole)
        {
            if (serverRole == null)
                return;

            if (this.storeServerRoles.GetIterFirst(out TreeIter iterType))
            {
                do
                {
                    if (this.storeServerRoles.IterChildren(out TreeIter iterRole, iterType))
                    {
                        do
                        {
                            if ((string)this.storeServerRoles.GetValue(iterRole, MODEL_NAME_COLUMN_ID) == serverRole)
                            {
                                this.tvServerRoles.Selection.SelectIter(iterRole);
                                this.tvServerRoles.ScrollToCell(this.storeServerRoles.GetPath(iterRole), null, true, 0, 0);

                                break;
                            }
                        }
                        while (this.storeServerRoles.IterNext(ref iterRole));
                    }
                }
                while (this.storeServerRoles.IterNext(ref iterType));
            }
        }

        #endregion

        #region Event handlers

        private void OnToggleActive(object sender, ToggledArgs args)
        {
            // The toggle reports a path string, which is mapped to a role name before the state is
            // flipped by name.
            this.ModifyServerRoles(this.GetServerRoleFromTreeView(args.Path));
        }

        /// <summary>
        /// Flips the active column of the first matching child row, then toggles membership in the
        /// ticked list separately from the store.
        /// </summary>
        private void ModifyServerRoles(string serverRole)
        {
            if (this.storeServerRoles.GetIterFirst(out TreeIter iterType))
            {
                do
                {
                    if (this.storeServerRoles.IterChildren(out TreeIter iterRole, iterType))
                    {
                        do
                        {
                            if ((string)this.storeServerRoles.GetValue(iterRole, MODEL_NAME_COLUMN_ID) == serverRole)
                            {
                                bool active = (bool)this.storeServerRoles.GetValue(iterRole, MODEL_ACTIVE_COLUMN_ID);
                                this.storeServerRoles.SetValue(iterRole, MODEL_ACTIVE_COLUMN_ID, !active);

                                break;
                            }
                        }
                        while (this.storeServerRoles.IterNext(ref iterRole));
                    }
                }
                while (this.storeServerRoles.IterNext(ref iterType));
            }

            if (this.selectedServerFeatureRoles.Contains(serverRole))
            {
                this.selectedServerFeatureRoles.Remove(serverRole);
            }
            else
            {
                this.selectedServerFeatureRoles.Add(serverRole);
            }
        }

        /// <summary>
        /// Compares the string form of each child row's path, such as "1:2" for the third role
        /// under Roles. A category row's path such as "0" matches no child, which gives null.
        /// </summary>
        private string GetServerRoleFromTreeView(string path)
        {
            if (this.storeServerRoles.GetIterFirst(out TreeIter iterType))
            {
                do
                {
                    if (this.storeServerRoles.IterChildren(out TreeIter iterRole, iterType))
                    {
                        do
                        {
                            if (this.storeServerRoles.GetPath(iterRole).ToString() == path)
                            {
                                return (string)this.storeServerRoles.GetValue(iterRole, MODEL_NAME_COLUMN_ID);
                            }
                        }
                        while (this.storeServerRoles.IterNext(ref iterRole));
                    }
                }
                while (this.storeServerRoles.IterNext(ref iterType));
            }

            return null;
        }

        /// <summary>
        /// Reads the custom flag of the first child row with this name, or false when no row has
        /// it. Each call walks the whole tree, and the result properties call it once per available
        /// role.
        /// </summary>
        private bool IsCustom(string serverRole)
        {
            if (this.storeServerRoles.GetIterFirst(out TreeIter iterType))
            {
                do
                {
                    if (this.storeServerRoles.IterChildren(out TreeIter iterRole, iterType))
                    {
                        do
                        {
                            if ((string)this.storeServerRoles.GetValue(iterRole, MODEL_NAME_COLUMN_ID) == serverRole)
                            {
                                return (bool)this.storeServerRoles.GetValue(iterRole, MODEL_IS_CUSTOM_COLUMN_ID);
                            }
                        }
                        while (this.storeServerRoles.IterNext(ref iterRole));
                    }
                }
                while (this.storeServerRoles.IterNext(ref iterType));
            }

            return false;
        }

        private void OnAddCustomRoles(object sender, EventArgs args)
        {
            // Empty text is ignored. The duplicate check is case-sensitive and runs against every
            // name added so far, built-in or custom.
            if (string.IsNullOrEmpty(this.txtCustomRole.Text))
            {
                return;
            }

            if (this.availableServerFeatureRoles.Contains(this.txtCustomRole.Text))
            {
                UIManager.ShowMessage(MsgResources.ThisCustomRoleAlreadyExists);
                return;
            }

            // Creates the Custom category on the first custom role when LoadServerRoles found
            // none.
            if (!hasCustom)
            {
                customIter = AddNode(UIResources.lblCustom);
                hasCustom = true;
            }
            
            // New custom roles start ticked, so they appear in CustomServerFeatureRoles without a
            // further click.
            this.AddToList(this.txtCustomRole.Text, true, true, customIter);
            this.tvServerRoles.ExpandAll();

            this.SelectRole(this.txtCustomRole.Text);
            // Clearing the entry and refreshing the control states disables the add button until
            // new text is typed.
            this.txtCustomRole.Text = string.Empty;
            this.SetControlStates();
        }

        private void OnCustomRoleTextChanged(object sender, EventArgs args)
        {
            this.SetControlStates();
        }

        private void SetControlStates()
        {
            this.butAddCustomRoles.Sensitive = !string.IsNullOrEmpty(this.txtCustomRole.Text);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Responds Ok without hiding; the caller reads the selection through the two result
            // properties.
            this.Respond(ResponseType.Ok);
        }

        #endregion
    }
}
