/*
 * Builds the lists of users, roles, groups and applications that a permission dialog offers, and
 * moves chosen entries from an available list to a selected list. UserRoleItem gives every kind of
 * source entity one shape, with a display name, description, type label, lazily loaded image and
 * right level. FillLists or LoadHubRoles fill the available list. LoadUserRolesToSelection then
 * moves the entries named by saved string keys into the selection and calls the derived window's
 * FilterUserRoles. Roles turns the selection back into such keys, so the lists must be filled
 * before a saved selection is loaded.
 */
using Daldevel.Hub.Clients;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Windows
{
    public abstract class BaseGrantPermissionWindow : BaseModalDialog
    {
        /// <summary>
        /// One row for any principal. Each constructor copies fields from its entity type and picks
        /// a starting right level. Roles and groups set IsRole, and applications set IsApplication.
        /// </summary>
        public class UserRoleItem
        {
            private Gdk.Pixbuf image;
            private string userRoleItemRightDisplayText;

            public UserRoleItem()
            {

            }

            /// <summary>
            /// The name comes from the security record and the description from the account's full
            /// name. An administrator role starts at LevelAdministrator, and any other role starts
            /// at LevelDefault.
            /// </summary>
            public UserRoleItem(RoleEntity role)
            {
                ID = role.UserSecurity.ID;
                Name = role.UserSecurity.Name;
                IsRole = true;
                Description = role.UserAccount.FullName;
                UserRoleItemRight = role.UserSecurity.IsAdministrator ? UserRoleItemRight.LevelAdministrator : UserRoleItemRight.LevelDefault;
            }

            /// <summary>
            /// Groups count as roles, so they get the role image, the group type label and a key
            /// without the "|u" suffix. UserRoleItemRight keeps the enum's default value.
            /// </summary>
            public UserRoleItem(Group group)
            {
                ID = group.Id;
                Name = group.Name;
                IsRole = true;
                Description = group.Description;
            }

            public UserRoleItem(UserListItem user, bool isApp = false)
            {
                ID = user.ID;
                // For applications the full name and login name swap places, so the readable name
                // is shown as Name. The email fields stay unset; Image never takes the avatar path
                // for applications.
                if (isApp)
                {
                    Name = user.FullName;
                    Description = user.Name;
                }
                else
                {
                    Name = user.Name;
                    Description = user.FullName;
                    Email = user.Email;
                    GravatarEmail = user.GravatarEmail;
                }

                IsRole = false;
                // Non-administrator users start at LevelNoAccess, while roles start at
                // LevelDefault.
                UserRoleItemRight = user.IsAdministrator ? UserRoleItemRight.LevelAdministrator : UserRoleItemRight.LevelNoAccess;
                IsApplication = isApp;
            }

            public UserRoleItem(UserEntity user)
            {
                ID = user.ID;
                // Here Name is the account's full name, not a login name, so NameID for these
                // items is built from the full name.
                Name = user.UserAccount.FullName;
                IsRole = false;
                Email = user.UserAccount.Email;
                UserRoleItemRight = user.UserSecurity.IsAdministrator ? UserRoleItemRight.LevelAdministrator : UserRoleItemRight.LevelNoAccess;
            }

            public string Description { get; set; }
            public string Email { get; set; }
            public string GravatarEmail { get; set; }
            public Guid ID { get; set; }

            public Gdk.Pixbuf Image
            {
                get
                {
                    // The image is built on the first read and cached. The check order lets
                    // IsApplication win over IsRole, and only plain users get an avatar built from
                    // name and email.
                    if (image == null)
                    {
                        if (IsApplication)
                        {
                            image = (Gdk.Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.CommandLine, ImagePaletteType.MenuSecondaryItemImageColor);
                        }
                        else if (IsRole)
                        {
                            image = ImageResources.GetSvgSmallImage(SvgNames.Roles, ImagePaletteType.MenuSecondaryItemImageColor).ToPixbuf();
                        }
                        else
                        {
                            image = (Gdk.Pixbuf)AvatarManager.GetUserSmallImage(Name, Email, GravatarEmail);
                        }
                    }
                    return image;
                }
            }

            public ImagePaletteType ImagePaletteType => ImagePaletteType.MenuSecondaryItemImageColor;
            public bool IsApplication { get; set; }

            public bool IsRole { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// This is the key FindUserRoleFromList matches for non-GUID values. The "|u" suffix
            /// keeps a user and a role with the same name apart: a role "Admins" has the key
            /// "Admins", a user "Admins" has "Admins|u".
            /// </summary>
            public string NameID
            {
                get
                {
                    if (IsRole)
                    {
                        return Name;
                    }

                    return $"{Name}|u";
                }
            }

            public string TypeName
            {
                get
                {
                    if (IsApplication)
                    {
                        return UIResources.lblApplication;
                    }

                    if (IsRole)
                    {
                        return UIResources.lblUserGroups;
                    }

                    return UIResources.lblUser;
                }
            }
            public UserRoleItemRight UserRoleItemRight { get; set; }

            public string UserRoleItemRightDisplayText
            {
                get
                {
                    // The text is cached on the first read, so set UserRoleItemRight before
                    // reading it. A null or empty localized text is looked up again on every read.
                    if (string.IsNullOrEmpty(userRoleItemRightDisplayText))
                    {
                        userRoleItemRightDisplayText = LocalizationManager.GetEnumText(UserRoleItemRight);
                    }
                    return userRoleItemRightDisplayText;
                }
            }
        }

        /// <summary>
        /// This constructor leaves ShowUserOrRolePermissionLevel false, so FillLists takes its flat
        /// branch.
        /// </summary>
        protected BaseGrantPermissionWindow(BaseConnectionDataSource dataSource, nint raw) : base(raw)
        {
            DataSource = dataSource;
            RolesList = new List<UserRoleItem>();
            SelectedRolesList = new List<UserRoleItem>();
        }

        protected BaseGrantPermissionWindow(ConnectionEngine engine, bool showUserOrRolePermissionLevel, nint raw) : base(engine, raw)
        {
            DataSource = engine.DataSource;
            ShowUserOrRolePermissionLevel = showUserOrRolePermissionLevel;
            RolesList = new List<UserRoleItem>();
            SelectedRolesList = new List<UserRoleItem>();
        }

        /// <summary>
        /// These flags choose which list LoadHubRoles builds, and they must be set before it runs.
        /// When several are set, the first one in the order checked wins.
        /// </summary>
        public bool IsHubReportAnIssue { get; set; }
        public bool IsHubSendSecureMessage { get; set; }
        public bool IsHubGatewayPermissions { get; set; }

        /// <summary>
        /// Recomputed from the current selection on each read.
        /// </summary>
        public string[] Roles => GetUserRolesFromSelection(SelectedRolesList);

        protected BaseConnectionDataSource DataSource { get; }
        protected bool ShowUserOrRolePermissionLevel { get; }
        protected List<UserRoleItem> RolesList { get; }
        protected List<UserRoleItem> SelectedRolesList { get; }

        public void LoadUserRolesToSelection(string[] values)
        {
            foreach (var value in values)
            {
                // Values are matched only against RolesList. A value with no match is skipped, and
                // once an entry has moved it is no longer found, so a repeated value moves it only
                // once.
                var role = FindUserRoleFromList(value);
                if (role != null)
                {
                    RolesList.Remove(role);
                    SelectedRolesList.Add(role);
                }
            }

            FilterUserRoles();
        }

        public void LoadHubRoles(IDictionary<Guid, Group> allGroups = null, Dictionary<Guid, UserListItem> allUsers = null)
        {
            if (IsHubReportAnIssue)
            {
                // This branch reads through Engine.DataSource, while the other branches use
                // DataSource. It lists roles that have at least one administrator assignment, plus
                // administrator users, and calls GetRoleAssignments once per role.
                foreach (var role in Engine.DataSource.Security.GetRolesSummaries())
                {
                    var assignments = Engine.DataSource.Security.GetRoleAssignments(role.ID, null);
                    if (assignments.Any(a => a.IsAdministrator))
                    {
                        RolesList.Add(new UserRoleItem(role));
                    }
                }

                var users = Engine.DataSource.Security.GetUsers().Where(u => u.UserSecurity.IsAdministrator).Select(u => new UserRoleItem(u)).ToArray();
                RolesList.AddRange(users);
                return;
            }
            else if (IsHubSendSecureMessage)
            {
                var users = DataSource.Security.GetUsers().Select(u => new UserRoleItem(u)).ToArray();
                RolesList.AddRange(users);
                return;
            }
            else if (IsHubGatewayPermissions)
            {
                var users = DataSource.Security.GetUsers().Select(u => new UserRoleItem(u)).ToArray();
                var groups = DaldevelHubDataSourceManager.GetGroups(DataSource.ID).ToArray();
                RolesList.AddRange(users);
                RolesList.AddRange(groups.Select(g => new UserRoleItem(g)));
                return;
            }

            // Each null argument is fetched from HubManager. ToDictionary throws if two items
            // share an ID.
            allGroups ??= HubManager.GetGroupsForEntryPermissions(DataSource).ToDictionary(g => g.Id);
            allUsers ??= HubManager.GetUsersForEntryPermissions(DataSource).ToDictionary(u => u.ID);

            RolesList.AddRange(allGroups.Values.Select(g => new UserRoleItem(g)));
            RolesList.AddRange(allUsers.Select(user => new UserRoleItem(user.Value, false)));
        }

        protected void FillLists(List<UserRoleItem> source)
        {
            // For a hub the passed list is ignored, and LoadHubRoles fills RolesList instead.
            if (Engine.DataSource.IsHub)
            {
                LoadHubRoles();
                return;
            }

            var c = DataSource.Context;

            var roles = c.Role.GetAllRoles(false, false);
            // A null result from the context is treated as an empty array below, so it adds
            // nothing.
            var users = c.User.GetUsersList(true)?.ToArray();
            var apps = c.User.GetApplications(true)?.ToArray();
            // In this branch the items keep the level set by their constructor, and applications
            // are added as well. The permission-level branch below adds only users and roles.
            if (!ShowUserOrRolePermissionLevel)
            {
                source.AddRange((users ?? Array.Empty<UserListItem>()).Select(user => new UserRoleItem(user)));
                source.AddRange((roles ?? Array.Empty<RoleEntity>()).Select(role => new UserRoleItem(role)));
                source.AddRange((apps ?? Array.Empty<UserListItem>()).Select(app => new UserRoleItem(app, true)));
                return;
            }

            // Any user or role whose ID string, in the standard hyphenated Guid format, is in this
            // owner list is raised to LevelFullControl. For example, a listed user who would start
            // at LevelNoAccess becomes LevelFullControl. When the repository, its settings or the
            // list is null, no level is raised.
            var vaultRolesId = Engine.Repository?.RepositorySettings?.VaultOwnerUsersAndRolesIDs;

            if (users != null)
            {
                foreach (var item in users)
                {
                    var role = new UserRoleItem(item);

                    role.UserRoleItemRight = vaultRolesId != null && vaultRolesId.Contains(item.ID.ToString()) ? UserRoleItemRight.LevelFullControl : role.UserRoleItemRight;

                    source.Add(role);
                }
            }

            if (roles != null)
            {
                foreach (var item in roles)
                {
                    var role = new UserRoleItem(item);

                    role.UserRoleItemRight = vaultRolesId != null && vaultRolesId.Contains(item.ID.ToString()) ? UserRoleItemRight.LevelFullControl : role.UserRoleItemRight;

                    source.Add(role);
                }
            }
        }

        protected string[] GetUserRolesFromSelection(List<UserRoleItem> selection)
        {
            // BRAROVAN identifies entries by GUID string. Otherwise the value is the name, with "|u"
            // for users, which is the same key as NameID. Either form can be passed back to
            // LoadUserRolesToSelection.
            var selectID = DataSourceManager.IsBrarovan
             ? (UserRoleItem role) => role.ID.ToString()
             : (Func<UserRoleItem, string>)((UserRoleItem role) =>
             {
                 return role.IsRole ? role.Name : $"{role.Name}|u";
             });

            return selection.Select(selectID).ToArray();
        }
        /// <summary>
        /// Always returns GUID strings, whatever the data source mode.
        /// </summary>
        protected string[] GetUserRolesIDsFromSelection(List<UserRoleItem> selection)
        {
            string ToRoleIDString(UserRoleItem role)
            {
                return role.ID.ToString();
            }

            return selection.Select(ToRoleIDString).ToArray();
        }
        private UserRoleItem FindUserRoleFromList(string nameOrId)
        {
            // A value that parses as a GUID is matched on ID, and any other value on NameID. This
            // way both key forms from GetUserRolesFromSelection resolve, and the first match wins.
            var isGuid = Guid.TryParse(nameOrId, out var id);
            var name = nameOrId;
            return RolesList.FirstOrDefault(x => isGuid ? x.ID == id : x.NameID == name);
        }

        /// <summary>
        /// Runs after a saved selection is moved, so the derived window can refresh the lists it
        /// shows.
        /// </summary>
        protected abstract void FilterUserRoles();
    }
}
