namespace Daldevel.RemoteDesktopManager.Business
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Daldevel.RemoteDesktopManager.Business.Entities;
    using Daldevel.Utils;

    /// <summary>
    /// Holds the add, edit and delete rights of each security group of a user.
    /// </summary>
    [Serializable]
    public class RoleSecurityGroupDetails
    {
        private readonly List<RoleSecurityGroupDetail> details = new List<RoleSecurityGroupDetail>();
        private readonly List<string> roleGroups = new List<string>();

        /// <summary>
        /// Initializes a new instance of the <see cref="RoleSecurityGroupDetails"/> class.
        /// </summary>
        /// <param name="user">The user.</param>
        public RoleSecurityGroupDetails(UserEntity user)
        {
            var groups = user.GetGroups();
            // Without groups, no details are recorded and every Deny array is empty.
            if (groups == null)
            {
                return;
            }

            // Each group starts from the user's own custom deny lists. Example: group "Sales" with
            // DenyEdit ["sales"] gives CanEdit false, CanAdd true.
            var userInfoTemplate = user.UserSecurity.GetCustomSecurityObject();

            foreach (var group in groups)
            {
                this.roleGroups.Add(group);
                this.details.Add(this.CreateNewSecurityDetailsForGroup(group, userInfoTemplate.DenyAdd, userInfoTemplate.DenyEdit, userInfoTemplate.DenyDelete));
            }
        }

        /// <summary>
        /// Gets the deny add.
        /// </summary>
        /// <value>The deny add.</value>
        public string[] DenyAdd
        {
            get
            {
                var list = new List<string>();
                // The result lists group IDs in insertion order and is rebuilt on every read, so
                // changes to the returned array are not kept.
                foreach (var detail in this.details)
                {
                    if (!detail.CanAdd)
                    {
                        list.Add(detail.ID);
                    }
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Gets the deny delete.
        /// </summary>
        /// <value>The deny delete.</value>
        public string[] DenyDelete
        {
            get
            {
                var list = new List<string>();
                foreach (var detail in this.details)
                {
                    if (!detail.CanDelete)
                    {
                        list.Add(detail.ID);
                    }
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Gets the deny edit.
        /// </summary>
        /// <value>The deny edit.</value>
        public string[] DenyEdit
        {
            get
            {
                var list = new List<string>();
                foreach (var detail in this.details)
                {
                    if (!detail.CanEdit)
                    {
                        list.Add(detail.ID);
                    }
                }

                return list.ToArray();
            }
        }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        /// <value>The groups.</value>
        public string[] Groups
        {
            get
            {
                return this.roleGroups.ToArray();
            }
        }

        /// <summary>
        /// Adds to user information template.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="denyAdd">The deny add.</param>
        /// <param name="denyEdit">The deny edit.</param>
        /// <param name="denyDelete">The deny delete.</param>
        public void AddToUserInfoTemplate(string group, string[] denyAdd, string[] denyEdit, string[] denyDelete)
        {
            // List.Contains is case-sensitive, so "Sales" and "sales" are both kept.
            if (!this.roleGroups.Contains(group))
            {
                this.roleGroups.Add(group);
            }

            var newDetail = this.CreateNewSecurityDetailsForGroup(group, denyAdd, denyEdit, denyDelete);
            // The detail is always built, even when the group name was already recorded, so the
            // merge below can widen its rights.
            this.AddToUserInfoTemplate(newDetail);
        }

        /// <summary>
        /// The match ignores case: "Admins" in a deny list denies the group "admins".
        /// </summary>
        private static bool GroupIsPresent(string group, IEnumerable<string> roleGroups)
        {
            foreach (var roleGroup in roleGroups)
            {
                if (StringUtils.AreCaseInsensitiveEquals(group, roleGroup))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Creates the new security details for group.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="denyAdd">The deny add users.</param>
        /// <param name="denyEdit">The deny edit users.</param>
        /// <param name="denyDelete">The deny delete users.</param>
        /// <returns></returns>
        private RoleSecurityGroupDetail CreateNewSecurityDetailsForGroup(string group, IEnumerable<string> denyAdd, IEnumerable<string> denyEdit, IEnumerable<string> denyDelete)
        {
            var detail = new RoleSecurityGroupDetail(group)
            {
                CanAdd = !GroupIsPresent(group, denyAdd),
                CanEdit = !GroupIsPresent(group, denyEdit),
                CanDelete = !GroupIsPresent(group, denyDelete)
            };

            return detail;
        }


        /// <summary>
        /// Adds to user information template.
        /// </summary>
        /// <param name="details">The details.</param>
        private void AddToUserInfoTemplate(RoleSecurityGroupDetail details)
        {
            // IDs are compared with ==, which is exact and case-sensitive, unlike the
            // case-insensitive deny-list match.
            var detail = this.details.Find(x => x.ID == details.ID);
            if (detail == null)
            {
                this.details.Add(details);
            }
            else
            {
                // The more permissive side wins. A right stays denied only while every merged
                // source denies it. Example: stored CanAdd false plus new CanAdd true gives true.
                detail.CanAdd = detail.CanAdd || details.CanAdd;
                detail.CanEdit = detail.CanEdit || details.CanEdit;
                detail.CanDelete = detail.CanDelete || details.CanDelete;
                // A merged group is always viewable, whatever either side said.
                detail.CanView |= true;
            }
        }
    }
}
