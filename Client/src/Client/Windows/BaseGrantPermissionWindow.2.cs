/*
 * Gathers the roles, users and applications that can receive a permission into one list of
 * `UserRoleItem` values, then turns the chosen ones into identifier strings. `FillLists` asks the
 * window's data source context, or the current UI engine's context when there is none, and appends
 * the results to whatever list the subclass passes. `Roles` then maps `SelectedRolesList` through
 * `GetUserRolesFromSelection`. `UserRoleItem` gives role entities, hub groups, user list items and
 * user entities one shape, including a display icon built on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Business.Models;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;

namespace Client.Windows;

public abstract class BaseGrantPermissionWindow : BaseModalDialog
{
    /// <summary>
    /// Both lists start empty; `FillLists` only appends, so filling the same list twice repeats
    /// every entry.
    /// </summary>
    protected BaseGrantPermissionWindow(BaseConnectionDataSource dataSource, IntPtr raw) : base(raw)
    {
        this.DataSource = dataSource;
        this.RolesList = [];
        this.SelectedRolesList = [];
    }
    
    protected BaseConnectionDataSource DataSource { get; set; }

    public string[] Roles
    {
        // Rebuilt from `SelectedRolesList` on each read, so an empty selection gives an empty
        // array.
        get { return GetUserRolesFromSelection(this.SelectedRolesList); }
    }

    protected List<UserRoleItem> RolesList { get; }
    
    protected List<UserRoleItem> SelectedRolesList { get; }

    protected void FillLists(List<UserRoleItem> source)
    {
        // A null `DataSource` falls back to the current UI engine for all three lookups; a null
        // users or applications result stays null through `?.ToArray()` and is replaced by an
        // empty array below.
        var roles = this.DataSource != null ? this.DataSource.Context.Role.GetAllRoles(true, false) : EngineCurrencyManager.CurrentUIEngine.Context.Role.GetAllRoles(true, false);
        var users = this.DataSource != null ? this.DataSource.Context.User.GetUsersList(true)?.ToArray() : EngineCurrencyManager.CurrentUIEngine.Context.User.GetUsersList(true)?.ToArray();
        var apps = this.DataSource != null ? this.DataSource.Context.User.GetApplications(true)?.ToArray() : EngineCurrencyManager.CurrentUIEngine.Context.User.GetApplications(true)?.ToArray();
        
        // Entries go in as all roles, then all users, then all applications.
        source.AddRange((roles ?? Array.Empty<RoleEntity>()).Select((role => new UserRoleItem(role))));
        source.AddRange((users ?? Array.Empty<UserListItem>()).Select((user => new UserRoleItem(user))));
        // Passing true swaps which user field becomes `Name` and which becomes `Description`.
        source.AddRange((apps ?? Array.Empty<UserListItem>()).Select((app => new UserRoleItem(app, true))));
    }

    protected string[] GetUserRolesFromSelection(List<UserRoleItem> selection)
    {
        // On BRAROVAN data sources every grantee is identified by its ID; otherwise roles use their
        // bare name and users and applications get a "|u" suffix, so "ops" stays a role while
        // "ops|u" names a user.
        Func<UserRoleItem, string> selector = DataSourceManager.IsBrarovan ? (role => role.ID.ToString()) : (role => role.IsRole ? role.Name : $"{role.Name}|u");
        return selection.Select(selector)
            .ToArray();
    }

    public class UserRoleItem
    {
        public UserRoleItem() { }

        /// <summary>
        /// The identity comes from `UserSecurity`, while the account's full name serves as the
        /// description.
        /// </summary>
        public UserRoleItem(RoleEntity role)
        {
            this.ID = role.UserSecurity.ID;
            this.Name = role.UserSecurity.Name;
            this.IsRole = true;
            this.Description = role.UserAccount.FullName;
        }

        public UserRoleItem(Daldevel.Hub.Clients.Group group)
        {
            this.ID = group.Id;
            this.Name = group.Name;
            this.IsRole = true;
            this.Description = group.Description;
        }

        /// <summary>
        /// An application shows its full name as `Name` and its login name as `Description`, with
        /// no email. A user is the reverse and keeps both email fields for the avatar lookup.
        /// </summary>
        public UserRoleItem(UserListItem user, bool isApp = false)
        {
            this.ID = user.ID;
            
            if (isApp)
            {
                this.Name = user.FullName;
                this.Description = user.Name;
            }
            else
            {
                this.Name = user.Name;
                this.Description = user.FullName;
                this.Email = user.Email;
                this.GravatarEmail = user.GravatarEmail;
            }
            
            this.IsRole = false;
            this.IsApplication = isApp;
        }

        /// <summary>
        /// `Description` and `GravatarEmail` stay null here, and `Name` holds the full name rather
        /// than the login name.
        /// </summary>
        public UserRoleItem(UserEntity user)
        {
            this.ID = user.ID;
            this.Name = user.UserAccount.FullName;
            this.IsRole = false;
            this.Email = user.UserAccount.Email;
        }

        public string Description { get; set; }

        public string Email { get; set; }

        public string GravatarEmail { get; set; }

        public Guid ID { get; set; }

        public Pixbuf Image
        {
            get
            {
                // Built on the first read and cached afterwards. `IsApplication` is checked before
                // `IsRole`; anything else gets an avatar from `Name` and the email fields.
                if (this.image == null)
                {
                    if (this.IsApplication)
                    {
                        this.image = (Pixbuf)ImageResources.GetSvgSmallImage(SvgNames.CommandLine, this.ImagePaletteType);
                    }
                    else if (this.IsRole)
                    {
                        this.image = ImageResources.GetSvgSmallImage(SvgNames.Roles, this.ImagePaletteType).ToPixbuf();
                    }
                    else
                    {
                        this.image = (Pixbuf)AvatarManager.GetUserSmallImage(this.Name, this.Email, this.GravatarEmail);
                    }
                }

                return this.image;
            }
        }

        private Pixbuf image = null;

        public ImagePaletteType ImagePaletteType
        {
            get { return ImagePaletteType.Color; }
        }

        public bool IsApplication { get; set; }

        public bool IsRole { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Same role-versus-"|u" form as the non-BRAROVAN selection identifiers.
        /// </summary>
        public string NameID
        {
            get
            {
                if (this.IsRole)
                    return this.Name;
                return $"{this.Name}|u";
            }
        }

        /// <summary>
        /// The checks run in the same order as `Image`, so an item flagged as an application is
        /// labelled as one even if `IsRole` is also set.
        /// </summary>
        public string TypeName
        {
            get
            {
                if (this.IsApplication)
                    return UIResources.lblApplication;
                if (this.IsRole)
                    return UIResources.lblUserGroups;

                return UIResources.lblUser;
            }
        }
    }
}
