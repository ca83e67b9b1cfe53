/*
 * Lets the user pick roles and users by moving entries between an available list and a selected
 * list. AwakeFromNib loads every role and user once and preselects those whose display text
 * appears in Roles. It then fills the available list with the rest, filtered by the search text,
 * and each new search text rebuilds that list. Entries move by double-click or by dragging row
 * indexes between the two tables through a nested data source. OnBeforeOKClick turns the selected
 * list into the parallel Roles and Keys arrays, and Release detaches what AwakeFromNib attached.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Client;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Properties;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SecurityRoleBrowserViewController")]
    public class SecurityRoleBrowserViewController : BaseViewController
    {
        /// <summary>
        /// Pasteboard type for drag data: WriteRows stores archived row indexes under it,
        /// AcceptDrop reads them back, and both tables register for it in AwakeFromNib.
        /// </summary>
        private static readonly string DataInfoType = "SecurityRoleBrowserRowIndexes";

        /// <summary>
        /// Every role and user, built once in LoadSelectedUserAndRoles; SearchUserAndRoles filters
        /// from this list and never changes it.
        /// </summary>
        private List<RoleOrUser> UserAndRoles = new List<RoleOrUser>();
        /// <summary>
        /// Backing field for SearchText; when null or empty, SearchUserAndRoles applies no text
        /// filter.
        /// </summary>
        private string searchText;
        private string[] _keys;
        private string[] _roles;

        public SecurityRoleBrowserViewController(IntPtr handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SecurityRoleBrowserViewController(NSCoder coder)
            : base(coder)
        {
        }

        /// <summary>
        /// Roles holds the display names to preselect. It has to be non-null before AwakeFromNib
        /// runs whenever any role or user exists, because LoadSelectedUserAndRoles matches against
        /// it.
        /// </summary>
        public SecurityRoleBrowserViewController(string[] roles)
            : base("SecurityRoleBrowserViewController", NSBundle.MainBundle)
        {
            Roles = roles;
        }

        [Outlet]
        private NSArrayController acAvailables { get; set; }

        [Outlet]
        private NSArrayController acSelected { get; set; }

        [Outlet]
        private NSBox gbRoles { get; set; }

        [Outlet]
        private NSLayoutConstraint gbUsersRolesConstraint { get; set; }

        [Outlet]
        private HeaderView hvHeaderView { get; set; }

        [Outlet]
        private NSTableView tvSelected { get; set; }

        [Outlet]
        private NSTableView tvUserAndRoles { get; set; }

        /// <summary>
        /// Disposes each outlet that is still set and then nulls it, so calling this again skips
        /// outlets already cleared.
        /// </summary>
        private void ClearControls()
        {
            if (acAvailables != null)
            {
                acAvailables.Dispose();
                acAvailables = null;
            }
            if (acSelected!=null)
            {
                acSelected.Dispose();
                acSelected = null;
            }
            if (gbRoles != null)
            {
                gbRoles.Dispose();
                gbRoles = null;
            }
            if (gbUsersRolesConstraint != null)
            {
                gbUsersRolesConstraint.Dispose();
                gbUsersRolesConstraint = null;
            }
            if (hvHeaderView!=null)
            {
                hvHeaderView.Dispose();
                hvHeaderView = null;
            }
            if (tvUserAndRoles!=null)
            {
                tvUserAndRoles.Dispose();
                tvUserAndRoles = null;
            }
            if (tvSelected!=null)
            {
                tvSelected.Dispose();
                tvSelected = null;
            }
        }

        /// <summary>
        /// Keys of the entries selected at OK, in the same order as Roles, so Keys[i] belongs to
        /// Roles[i]; it stays null until OnBeforeOKClick succeeds.
        /// </summary>
        public string[] Keys
        {
            get
            {
                return _keys;
            }
            private set
            {
                _keys = value;
            }
        }

        /// <summary>
        /// On input, the display names to preselect; after OK, the labels of the selected entries,
        /// where users carry a " (Legacy)" suffix.
        /// </summary>
        public string[] Roles
        {
            get
            {
                return _roles;
            }
            set
            {
                _roles = value;
            }
        }

        public new SecurityRoleBrowserView View
        {
            get
            {
                return (SecurityRoleBrowserView)base.View;
            }
        }

        /// <summary>
        /// Exported under the key "searchText" for key-value coding. The setter raises the change
        /// notifications and then rebuilds the available list, so each new value filters at once.
        /// </summary>
        [Export("searchText")]
        private string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                WillChangeValue("searchText");
                searchText = value;
                DidChangeValue("searchText");
                SearchUserAndRoles();
            }
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            hvHeaderView.Image = ImageResources.RibbonRolesLarge;
            hvHeaderView.Title = UIResources.FrmSecurityRoleBrowser_WizardTitle;

            // Without role support the roles box is hidden and its layout constraint switched off,
            // so the box takes no space.
            if (!ConnectionManager.DataSource.Security.IsRoleSupported)
            {
                this.gbRoles.Hidden = true;
                this.gbUsersRolesConstraint.Active = false;
            }

            // The selected list must be filled before the search, because SearchUserAndRoles
            // leaves out every name that is already selected.
            LoadSelectedUserAndRoles();
            SearchUserAndRoles();
            
            this.tvUserAndRoles.DoubleClick += TvUserAndRolesDoubleClick;
            this.tvSelected.DoubleClick += TvSelectedDoubleClick;

            // The second argument is the table's own controller, which receives dropped items; the
            // third is the opposite controller that the dragged rows come from.
            this.tvUserAndRoles.DataSource = new TableViewDataSource(this, this.acAvailables, this.acSelected);
            this.tvSelected.DataSource = new TableViewDataSource(this, this.acSelected, this.acAvailables);

            this.tvUserAndRoles.RegisterForDraggedTypes(new string[] {DataInfoType});
            this.tvSelected.RegisterForDraggedTypes(new string[] { DataInfoType });
        }


        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
                return false;

            // Builds Roles and Keys from the selected entries in their arranged order.
            var users = acSelected.ArrangedObjects();

            var roles = new List<string>();
            var keys = new List<string>();

            foreach (NSObject nsobj in users)
            {
                var userRole = nsobj as RoleOrUser;

                if (userRole != null)
                {
                    // Users get " (Legacy)" appended to their name while roles keep it as it is; a
                    // user named Ops becomes "Ops (Legacy)".
                    if (!userRole.IsRole)
                    {
                        roles.Add(userRole.Name + " (Legacy)");
                        keys.Add(userRole.Key);
                    }
                    else

                    {
                        roles.Add(userRole.Name);
                        keys.Add(userRole.Key);
                    }
                }
            }

            Roles = roles.ToArray();
            Keys = keys.ToArray();

            return true;
        }

        /// <summary>
        /// Returns false without detaching anything when the base release fails; otherwise undoes
        /// the double-click and data-source wiring from AwakeFromNib.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
                return false;

            this.tvUserAndRoles.DoubleClick -= TvUserAndRolesDoubleClick;
            this.tvSelected.DoubleClick -= TvSelectedDoubleClick;

            this.tvUserAndRoles.DataSource = null;
            this.tvSelected.DataSource = null;

            return true;
        }

        /// <summary>
        /// Moves each selected entry back to the available list. It is added even if it does not
        /// match the current search text, because the list is only refiltered on the next search. A
        /// non-RoleOrUser object ends the loop and leaves later entries in place.
        /// </summary>
        private void TvSelectedDoubleClick(object sender, EventArgs e)
        {
            if (acSelected.SelectedObjects == null || acSelected.SelectedObjects.Length == 0)
                return;

            foreach (NSObject nsobj in acSelected.SelectedObjects)
            {
                var userRole = nsobj as RoleOrUser;

                if (userRole == null)
                    return;

                acSelected.RemoveObject(userRole);
				acAvailables.AddObject(userRole);
            }
        }

        /// <summary>
        /// Moves each highlighted available entry into the selected list; as in
        /// TvSelectedDoubleClick, a non-RoleOrUser object ends the loop early.
        /// </summary>
        private void TvUserAndRolesDoubleClick(object sender, EventArgs e)
        {
            if (acAvailables.SelectedObjects == null || acAvailables.SelectedObjects.Length == 0)
                return;

            foreach (NSObject nsobj in acAvailables.SelectedObjects)
            {
                var userRole = nsobj as RoleOrUser;

                if (userRole == null)
                    return;

                acAvailables.RemoveObject(userRole);
				acSelected.AddObject(userRole);
            }
        }

        /// <summary>
        /// Adds every role and then every user to UserAndRoles, using an empty array when a manager
        /// returns null.
        /// </summary>
        private void LoadSelectedUserAndRoles()
        {
            var allRoles = RoleManager.GetAllRoles(true);
            var allUsers = UserManager.GetAllUsers(true);

            if (allRoles == null)
                allRoles = new RoleEntity[0];

            if (allUsers == null)
                allUsers = new UserEntity[0];

            foreach (var item in allRoles)
            {
                UserAndRoles.Add(new RoleOrUser(item));
            }

            foreach (var item in allUsers)
            {
                UserAndRoles.Add(new RoleOrUser(item));
            }

            // Preselection needs an exact, case-sensitive match of Display against Roles. The
            // selected entries are new wrappers, separate from those in UserAndRoles, which is why
            // SearchUserAndRoles compares by name and not by reference.
            var lstroles = allRoles.Where(c => Roles.Any(a => a == c.Display)).ToArray();
            var lstusers = allUsers.Where(c => Roles.Any(a => a == c.Display)).ToArray();

            foreach (var item in lstroles)
            {
                acSelected.AddObject(new RoleOrUser(item));
            }

            foreach (var item in lstusers)
            {
                acSelected.AddObject(new RoleOrUser(item));
            }
        }

        private  void SearchUserAndRoles()
        {
            acAvailables.Clear();

            var selected = new List<RoleOrUser>();

            foreach (var item in acSelected.ArrangedObjects())
            {
                var s = item as RoleOrUser;
                if (s != null)
                    selected.Add(s);
            }

            // Exclusion is by name, so any entry that shares a name with a selected one is hidden
            // too, whether it is a role or a user.
            var search = UserAndRoles.Where(c => !selected.Any(a => a.Name == c.Name));

            // Case-insensitive substring match: both sides are lowered before Contains, so the
            // text "adm" keeps "Administrators".
            if (!string.IsNullOrEmpty(searchText))
                search = search.Where(c => c.Name.ToLower().Contains(this.searchText.ToLower()));


            foreach (var item in search)
            {
                acAvailables.AddObject(item);
            }
        }

        /// <summary>
        /// Drag-and-drop source for one table: WriteRows puts the dragged row indexes on the
        /// pasteboard, and the destination table's AcceptDrop moves the matching objects from the
        /// other controller into its own.
        /// </summary>
        class TableViewDataSource : NSTableViewDataSource
        {
            private readonly NSArrayController nsArrayController;
            private readonly NSArrayController nsArrayController2;
            private readonly SecurityRoleBrowserViewController parent;

            public TableViewDataSource(SecurityRoleBrowserViewController parent, NSArrayController nsArrayController2, NSArrayController nsArrayController)
            {
                this.parent = parent;
                this.nsArrayController = nsArrayController;
                this.nsArrayController2 = nsArrayController2;
            }

            /// <summary>
            /// Identifier of the table a drag started from. It is static, so both data sources and
            /// every controller instance share it, and AcceptDrop uses it to refuse a drop back
            /// onto the source table.
            /// </summary>
            static string lastTableUsed = string.Empty;

            public override bool AcceptDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                var pasteboard = info.DraggingPasteboard;
                var pasteboardData = pasteboard.GetDataForType(DataInfoType);

                if (lastTableUsed == tableView.Identifier)
                    return false;

                if (pasteboardData == null)
                    return false;

                // The indexes are row numbers in the source table, and selecting them on the
                // source controller turns them back into objects.
                NSIndexSet indexes = NSKeyedUnarchiver.UnarchiveObject(pasteboardData) as NSIndexSet;

                nsArrayController.SelectionIndexes = indexes;

                var selectedObject = nsArrayController.SelectedObjects;
                var allObjects = nsArrayController2.ArrangedObjects();

                // Except leaves out objects already in the destination, so a repeated drop adds no
                // duplicates.
                var lstObjectToDelete = selectedObject.Except(allObjects).ToArray();

                nsArrayController.Remove(lstObjectToDelete); 

                foreach (var item in lstObjectToDelete)
                {
                    var userRole = item as RoleOrUser;

                    if (userRole != null)
                        nsArrayController2.AddObject(userRole);
                }

                // Clears the source marker for the next drag and reloads both tables so they show
                // the moved rows.
                lastTableUsed = string.Empty;
                parent.tvSelected.ReloadData();
                parent.tvUserAndRoles.ReloadData();
                return true;
            }

            /// <summary>
            /// Always offers a move at any row; AcceptDrop ignores the row and drop position and
            /// appends.
            /// </summary>
            public override NSDragOperation ValidateDrop(NSTableView tableView, NSDraggingInfo info, nint row, NSTableViewDropOperation dropOperation)
            {
                return NSDragOperation.Move;
            }

            /// <summary>
            /// Fails the drag when rowIndexes is null or the pasteboard write fails; the source
            /// table is recorded only after a successful write.
            /// </summary>
            public override bool WriteRows(NSTableView tableView, NSIndexSet rowIndexes, NSPasteboard pboard)
            {
                if (rowIndexes == null)
                    return false;

                NSData indexSetData = NSKeyedArchiver.ArchivedDataWithRootObject(rowIndexes);

                pboard.DeclareTypes(new string[] {DataInfoType}, this);

                var ok = pboard.SetDataForType(indexSetData, DataInfoType);

                if (!ok)
                    return false;

                lastTableUsed = tableView.Identifier;

                return true;
            }
        }

        /// <summary>
        /// NSObject wrapper so roles and users can sit in the array controllers; name, description
        /// and image are exported for key-value coding, and the name and description setters raise
        /// change notifications.
        /// </summary>
        class RoleOrUser : NSObject
        {
            private readonly string _keyEmail;
            private readonly string _keyGravatarEmail;
            private string _description;
            private string _name;

            public RoleOrUser(UserEntity user)
            {
                _name = user.Display;
                _keyEmail = user.UserAccount.Email;
                _keyGravatarEmail = user.UserProfile.GravatarEmail;
                Key = user.ID.ToString();
                _description = user.UserAccount.FullName;
                IsRole = false;
            }

            /// <summary>
            /// Role entries take their description from the role's UserAccount full name and leave
            /// both email fields null.
            /// </summary>
            public RoleOrUser(RoleEntity user)
            {
                _name = user.Display;
                Key = user.ID.ToString();
                _description = user.UserAccount.FullName;
                IsRole = true;

            }


            [Export("description")]
            public string Description
            {
                get
                {
                    return _description;
                }
                set
                {
                    WillChangeValue("description");
                    _description = value;
                    DidChangeValue("description");
                }
            }

            [Export("image")]
            public NSImage Image
            {
                get
                {
                    // All roles share one SVG icon; each user gets an avatar looked up from the
                    // name, the account email and the gravatar email.
                    if (IsRole)
                        return ImageResources.GetSvgSmallImage(SvgNames.Roles, imagePaletteType: ImagePaletteType.Tab);
                    else
                        return AvatarManager.GetUserSmallImage(Name, _keyEmail, _keyGravatarEmail);
                }
            }

            public bool IsRole { get; private set;}

            /// <summary>
            /// The entity ID as a string; OnBeforeOKClick returns it through Keys.
            /// </summary>
            public string Key { get; private set;}

            [Export("name")]
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    WillChangeValue("name");
                    _name = value;
                    DidChangeValue("name");
                }
            }
        }
    }
}
