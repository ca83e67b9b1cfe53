/*
 * Lets the user choose which roles a user belongs to. LoadRoles fetches every role from the
 * injected ISecurityManager and adds one UserInfoRoleGrid row per role to ListRoleModel. A row is
 * ticked when its ID appears in CustomRoles. On OK the ticked rows are read back and CustomRoles
 * is replaced by their IDs as strings, so CustomRoles is both the incoming selection and the
 * result. LoadRoles must therefore run after CustomRoles is set.
 */
using System;

using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Client.Core;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.RemoteDesktopManager
{
    [Register("UserInfoRolesViewController")]
    public class UserInfoRolesViewController : Client.BaseViewController
    {
        string[] customRolesHolder;
        /// <summary>
        /// Only the three-argument constructor sets this field, and LoadRoles dereferences it, so a
        /// controller created from a handle or coder must not call LoadRoles.
        /// </summary>
        readonly ISecurityManager managerHolder;
        NSMutableArray listRoleModelHolder;
        UserEntityModel modelHolder;


        #region Constructors
        public UserInfoRolesViewController(IntPtr handle) : base(handle)
        {
            
        }

        [Export("initWithCoder:")]
        public UserInfoRolesViewController(NSCoder coder) : base(coder)
        {
            
        }

        public UserInfoRolesViewController(UserEntityModel userEntityModel, string[] customRoles, ISecurityManager manager) : base("UserInfoRolesViewController", NSBundle.MainBundle)
        {
            Model = userEntityModel;
            CustomRoles = customRoles;
            managerHolder = manager;
        }
        #endregion

        #region Properties
        public string[] CustomRoles
        {
            get
            {
                return customRolesHolder;
            }
            set
            {
                customRolesHolder = value;
            }
        }

        [Export("listRoleModel")]
        public NSMutableArray ListRoleModel
        {
            get
            {
                return listRoleModelHolder;
            }
            set
            {
                listRoleModelHolder = value;
            }
        }

        [Export("model")]
        public UserEntityModel Model
        {
            get
            {
                return modelHolder;
            }
            set
            {
                modelHolder = value;
            }
        }
        #endregion
        public new UserInfoRolesView View
        {
            get
            {
                return (UserInfoRolesView)base.View;
            }
        }

        public void LoadRoles()
        {
            RoleEntity[]roundRobbinCredentialEntities = managerHolder.GetAllRoles(false);
            // With no roles the method returns before touching ListRoleModel, so it keeps whatever
            // it held before, possibly null.
            if (ArrayUtils.IsNullOrEmpty(roundRobbinCredentialEntities))
                return;

            // A fresh array replaces any earlier rows, so calling LoadRoles again rebuilds the
            // list from the manager and the current CustomRoles.
            ListRoleModel = new NSMutableArray();
            foreach (RoleEntity tmpRole in roundRobbinCredentialEntities)
            {
                UserInfoRoleGrid userInfoRole = new UserInfoRoleGrid();
                // The row's ID and name come from the role's UserSecurity and its description from
                // UserAccount.FullName; both must be non-null for every role.
                userInfoRole.ID = tmpRole.UserSecurity.ID;
                userInfoRole.Name = tmpRole.UserSecurity.Name;
                userInfoRole.Description = tmpRole.UserAccount.FullName;
                // The Guid is turned into a string here because CustomRoles stores string IDs.
                userInfoRole.IsMember = IsMember(tmpRole.UserSecurity.ID.ToString());

                ListRoleModel.Add(userInfoRole);
            }
        }

        public override bool OnBeforeOKClick()
        {
            List<string> members = new List<string>();
            // ListRoleModel may still be null if LoadRoles found no roles; the loop then adds
            // nothing.
            for (nuint i = 0; ListRoleModel != null && i < ListRoleModel.Count; i++)
            {
                var role = ListRoleModel.GetItem<UserInfoRoleGrid>(i);
                if (role.IsMember)
                {
                    members.Add(role.ID.ToString());
                }
            }
            // CustomRoles is replaced even if the base check then returns false. For example, two
            // ticked rows out of five give a two-element array of their Guid strings, and no rows
            // give an empty array.
            CustomRoles = members.ToArray();
            return base.OnBeforeOKClick();
        }

        bool IsMember(string roleId)
        {
            if (CustomRoles == null) return false;
            for (int i = 0; i < CustomRoles.Length; i++)
            {
                // Upper-casing both sides lets a lowercase and an uppercase rendering of the same
                // Guid match; every entry in CustomRoles must be non-null.
                if (CustomRoles[i].ToUpper() == roleId.ToUpper())
                {
                    return true;
                }
            }
            return false;
        }
    }
}
