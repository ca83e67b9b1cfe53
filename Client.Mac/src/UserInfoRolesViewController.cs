using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using Foundation;

using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Lists every role with a check box and, on OK, writes the checked role IDs back into
    /// CustomRoles.
    /// </summary>
    [Register("UserInfoRolesViewController")]
    public class UserInfoRolesViewController : BaseViewController
    {
        private readonly ISecurityManager securityManager;
        private string[] customRoles;
        private NSMutableArray listRoleModel;
        private UserEntityModel model;

        public string[] CustomRoles
        {
            get => customRoles;
            set => customRoles = value;
        }

        [Export("listRoleModel")]
        public NSMutableArray ListRoleModel
        {
            get => listRoleModel;
            set => listRoleModel = value;
        }

        [Export("model")]
        public UserEntityModel Model
        {
            get => model;
            set => model = value;
        }

        public new UserInfoRolesView View => (UserInfoRolesView)base.View;

        /// <summary>
        /// Constructor for an existing native <see cref="BaseViewController"/> instance.
        /// This constructor is called when loading a XIB file.
        /// </summary>
        /// <param name="handle">Pointer to the unmanaged native implementation.</param>
        public UserInfoRolesViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Constructor for the <see cref="BaseViewController"/> that provides full support for NSCoder decoding. This
        /// is were decoding begins when deserializing views in XIB files.
        /// </summary>
        /// <param name="coder">A NSCoder.</param>
        [Export("initWithCoder:")]
        public UserInfoRolesViewController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Default constructor that forwards the calls to the <see cref="BaseViewController"/>, with the
        /// proper name and bundle of the interface definition file.
        /// </summary>
        public UserInfoRolesViewController(UserEntityModel userEntityModel, string[] customRoles, ISecurityManager manager) : base("UserInfoRolesViewController", NSBundle.MainBundle)
        {
            Model = userEntityModel;
            CustomRoles = customRoles;

            securityManager = manager;
        }

        public void LoadRoles()
        {
            RoleEntity[] allRole = securityManager.GetAllRoles(false);


            // With no roles ListRoleModel is left as it was, possibly null; OnBeforeOKClick then
            // adds nothing.
            if (allRole.IsNullOrEmpty())
                return;

            ListRoleModel = new NSMutableArray();

            foreach (RoleEntity role in allRole)
            {
                var model = new UserInfoRoleGrid();
                model.ID = role.UserSecurity.ID;
                model.Name = role.UserSecurity.Name;
                // The description column shows the full name of the role's user account.
                model.Description = role.UserAccount.FullName;
                // Membership is tested by the role ID as text against the IDs passed in.
                model.IsMember = IsMember(role.UserSecurity.ID.ToString());

                ListRoleModel.Add(model);
            }
        }

        public override bool OnBeforeOKClick()
        {
            var listRoles = new List<string>();

            for (nuint i = 0; ListRoleModel != null && i < ListRoleModel.Count; i++)
            {
                var roleModel = ListRoleModel.GetItem<UserInfoRoleGrid>(i);
                if (roleModel.IsMember)
                {
                    listRoles.Add(roleModel.ID.ToString());
                }
            }

            // Replaces the list with only the checked roles, so unchecking a role removes it.
            CustomRoles = listRoles.ToArray();
            return base.OnBeforeOKClick();
        }

        private bool IsMember(string customRoleId)
        {
            if (CustomRoles == null) return false;

            foreach (string roleId in CustomRoles)
            {
                // Comparison ignores case, so the same GUID in upper or lower case counts as a
                // match.
                if (roleId.ToUpper() == customRoleId.ToUpper())
					return true;
            }
			return false;
        }
	}
}
