/*
 * Dialog that builds a vault access request. It offers a duration popup (temporary access only),
 * an owner popup, a permissions popup (Hub data sources only) and a message field, all bound by
 * key path to exported properties that raise key-value change notifications. LoadView sets
 * DurationVisible, builds the grid, then calls LoadOwners. LoadOwners resolves the vault's owner
 * IDs into roles or users, fills the owner popup and shows or hides the owner row. When OK passes
 * base validation, CompleteRequest turns the current selections into a
 * RepositoryAccessRequestEntity stored in VaultAccessRequest for the caller. Nested NSObject
 * models give the popups the "text" and "name" keys they display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using static Daldevel.RemoteDesktopManager.Business.DataSources.ContextSubDataSource;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client.Scaffolds;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.UIGrid;
using Foundation;
using ObjCRuntime;
using NativeHelper = Daldevel.NativeHelper.NativeHelper;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    public partial class RepositoryAccessRequestViewController : BaseViewController
    {
        /// <summary>
        /// Backing list for availableOwners. It is replaced only through SetAvailableOwners, so the
        /// bound popup is told about the change.
        /// </summary>
        private List<AuthorizerModel> authorizers = new List<AuthorizerModel>();
        private readonly RepositoryAccessRequestType accessRequestType;
        private readonly RepositoryEntity accessRequestVault;
        /// <summary>
        /// Filled lazily on first read by the duration popup and then reused for the controller's
        /// lifetime.
        /// </summary>
        private NSArray availableAccessDurations;
        /// <summary>
        /// Filled lazily on first read through AvailableHubRoles and then cached.
        /// </summary>
        private NSArray availableHubRoles = null;
        private bool durationVisible;

        private bool hasOwners;
        /// <summary>
        /// Assigned in BuildUIGrid and shown or hidden in LoadOwners, so LoadOwners must run after
        /// the grid is built.
        /// </summary>
        private UIRow hubOwnerRow;
        private string message;
        /// <summary>
        /// Holds the enum's default value until the popup sets it.
        /// </summary>
        private TemporaryAccessDurationLength selectedAuthorizedAccessDuration;
        private HubVaultRole selectedHubVaultRole;
        private AuthorizerModel selectedOwner;

        public RepositoryAccessRequestViewController(NativeHandle handle) : base(handle)
        {
        }

        [Export ("initWithCoder:")]
        public RepositoryAccessRequestViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Only stores the vault and request type; no controls are built until LoadView.
        /// </summary>
        public RepositoryAccessRequestViewController(ConnectionEngine engine, RepositoryEntity vault, RepositoryAccessRequestType accessRequestType) : base(engine)
        {
            accessRequestVault = vault;
            this.accessRequestType = accessRequestType;
        }

        /// <summary>
        /// Null until OK passes base validation; CompleteRequest then assigns it for the caller to
        /// read.
        /// </summary>
        public RepositoryAccessRequestEntity VaultAccessRequest { get; set; }

        [Export("availableAccessDurations")]
        private NSArray AvailableAccessDurations => availableAccessDurations ??= UIHelper.GetEnumValues<TemporaryAccessDurationLength>();

        [Export("availableHubRoles")]
        private NSArray AvailableHubRoles => availableHubRoles ??= GetHubRoles();

        [Export("availableOwners")]
        private NSArray AvailableOwners
        {
            get
            {
                // Builds a new NSArray from the current list on every read.
                var owners = authorizers.ToArray();
                return NSArray.FromObjects(owners);
            }
        }

        [Export("durationVisible")]
        private bool DurationVisible
        {
            get => durationVisible;
            set
            {
                WillChangeValue("durationVisible");
                durationVisible = value;
                DidChangeValue("durationVisible");
            }
        }

        [Export("hasOwners")]
        private bool HasOwners
        {
            get => hasOwners;
            set
            {
                WillChangeValue("hasOwners");
                hasOwners = value;
                DidChangeValue("hasOwners");
            }
        }

        /// <summary>
        /// The owner chosen in the owner popup; the request is addressed to its authorizer.
        /// </summary>
        [Export("selectedOwner")]
        private AuthorizerModel SelectedOwner
        {
            get => selectedOwner;
            set
            {
                WillChangeValue("selectedOwner");
                selectedOwner = value;
                DidChangeValue("selectedOwner");
            }
        }

        /// <summary>
        /// The Hub role chosen in the permissions popup.
        /// </summary>
        [Export("selectedHubEntryRole")]
        private HubRoleModel SelectedHubEntryRole
        {
            // Wraps the stored role in a new model on each read. With no role chosen, the model
            // holds null and shows an empty name.
            get => new HubRoleModel(selectedHubVaultRole);
            set
            {
                WillChangeValue("selectedHubEntryRole");
                // A null selection stores a null role.
                selectedHubVaultRole = value?.Role;
                DidChangeValue("selectedHubEntryRole");
            }
        }

        /// <summary>
        /// Read live from DataSourceManager on each access, not cached.
        /// </summary>
        [Export("isHub")] private bool IsHub { get { return DataSourceManager.IsHub; } }

        [Export("message")]
        private string Message
        {
            get => message;
            set
            {
                WillChangeValue("message");
                message = value;
                DidChangeValue("message");
            }
        }

        /// <summary>
        /// Read and set by the popup binding; a null selection or a value outside the enum stores
        /// the enum's default instead.
        /// </summary>
        [Export("selectedAuthorizedAccessDuration")]
        private EnumValueModel SelectedAuthorizedAccessDuration
        {
            // Returns the model in the cached duration list whose value matches the stored enum,
            // or null if none matches.
            get => NSArray.FromArray<EnumValueModel>(AvailableAccessDurations).FirstOrDefault(m => (TemporaryAccessDurationLength)m.Value == selectedAuthorizedAccessDuration);
            set
            {
                WillChangeValue("selectedAuthorizedAccessDuration");

                if (value is not null && Enum.IsDefined(typeof(TemporaryAccessDurationLength), value.Value))
                {
                    selectedAuthorizedAccessDuration = (TemporaryAccessDurationLength)value.Value;
                }
                else
                {
                    selectedAuthorizedAccessDuration = default;
                }

                DidChangeValue("selectedAuthorizedAccessDuration");
            }
        }

        public override void LoadView()
        {
            base.LoadView();

            var headerView = new HeaderView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Title = UIResources.lblVaultAccessRequest,
                Image = ImageResources.GetSvgImage(nameof(SvgNames.TemporaryAccess), ImagePaletteType.Dark,32)
            };

            headerView.EmbedUnder(View);

            // DurationVisible is set before BuildUIGrid runs, so the duration row is added for
            // temporary access requests.
            DurationVisible = accessRequestType == RepositoryAccessRequestType.TemporaryAccess;
            var uiGrid = BuildUIGrid();
            uiGrid.EmbedUnder(View, headerView, null);

            var minSize = uiGrid.GetMinimumSize(false);
            // The preferred height is the grid's minimum plus 75; a grid 300 high gives 375.
            View.PreferredSize = new CGSize(minSize.Width, minSize.Height + 75);

            // Relabels the host dialog's OK button for sending the request.
            DialogHost.OKButton.Title = UIResources.butSendRequest;

            // Runs last because it changes the visibility of hubOwnerRow, which BuildUIGrid
            // creates.
            LoadOwners();
        }

        public override bool OnBeforeOKClick()
        {
            if (!base.OnBeforeOKClick())
            {
                return false;
            }

            // The request is built only when base validation succeeds; returning true lets the
            // dialog close.
            CompleteRequest();

            return true;
        }

        private UIGrid.UIGrid BuildUIGrid()
        {
            var grid = new UIGrid.UIGrid(Class.Name);
            UIBox uiBox = grid.CreateBox(false);

            if (DurationVisible)
            {
                var durationCell = new UIPopUpButtonCell(200);
                // "content" supplies the model objects, "contentValues" the title shown for each
                // one (the model's text), and "selectedObject" writes the choice back through the
                // exported property.
                durationCell.NativeButton.Bind("content", this, "self.availableAccessDurations");
                durationCell.NativeButton.Bind("contentValues", this, "self.availableAccessDurations.text");

                durationCell.NativeButton.Bind("selectedObject", this, "self.selectedAuthorizedAccessDuration");
                uiBox.CreateStandardRow(new UILabelCell(UIResources.lblAccessDuration, 150, true), durationCell);
            }

            var ownerCell = new UIPopUpButtonCell(200);
            ownerCell.NativeButton.Bind("content", this, "self.availableOwners");
            ownerCell.NativeButton.Bind("contentValues", this, "self.availableOwners.text");
            ownerCell.NativeButton.Bind("selectedObject", this, "self.selectedOwner");

            // The owner row is always created; LoadOwners hides it outside Hub or when no owner is
            // found.
            hubOwnerRow = uiBox.CreateStandardRow(new UILabelCell(UIResources.lblOwner, 150, true), ownerCell);

            // The permissions row is added only for Hub data sources, which matches GetHubRoles
            // returning an empty array otherwise.
            if (DataSourceManager.IsHub)
            {
                var hubEntriesPermissionsCell = new UIPopUpButtonCell(200);
                hubEntriesPermissionsCell.NativeButton.Bind("content", this, "self.availableHubRoles");
                hubEntriesPermissionsCell.NativeButton.Bind("contentValues", this, "self.availableHubRoles.name");
                
                hubEntriesPermissionsCell.NativeButton.Bind("selectedObject", this, "self.selectedHubEntryRole");
                uiBox.CreateStandardRow(
                    new UILabelCell(UIResources.lblPermissions, 150, true), hubEntriesPermissionsCell);
            }
            
            //Message
            var messageCell = new UITextViewCell(150, 300, true);
            messageCell.NativeTextView.Bind("value", this, "self.message", new BindingOptions { ContinuouslyUpdatesValue = true });
            // The row height comes from the text view's own minimum so the multi-line field fits.
            double height = messageCell.GetMinimumRowHeight();
            uiBox.CreateRow((float)height, new UIGrid.UICell[] { new UILabelCell(UIResources.lblMessage, 150, true), messageCell });

            return grid;
        }

        private void CompleteRequest()
        {
            var requestDate = DateTime.UtcNow;

            // An empty string when no owner is selected or the selected model has no authorizer.
            string ownerId = selectedOwner?.Authorizer != null ? selectedOwner?.Authorizer.ID.ToString() : string.Empty;
            var message = Message;

            // A fresh ID and the UTC time are captured on every call, so each OK yields a distinct
            // request.
            VaultAccessRequest = new RepositoryAccessRequestEntity
            {
                ID = Guid.NewGuid().ToString(),
                VaultName = accessRequestVault.Name,
                RepositoryID = accessRequestVault.ID.ToString(),
                AccessRequestType = accessRequestType,
                RequestedDuration = DurationVisible ? (int)TemporaryAccessManager.GetTimeSpanFromEnumValue(selectedAuthorizedAccessDuration).TotalMinutes : 0,
                AccessRequestVaultType = accessRequestVault.IsPamEnabled() ? RepositoryAccessRequestVaultType.Pam : RepositoryAccessRequestVaultType.Standard,
                RequestMessage = message,
                RequestedUserID = Engine.DataSource.Context.User?.UserID.ToString(),
                RequestedUserName = SecurityManager.CurrentWindowsUserName,
                RequestedLoggedUserName = Engine.DataSource.Context.User?.CurrentLoggedUserName,
                Status = AccessRequestStatus.Sent,
                CreationDate = requestDate,
                AuthorizedUserID = ownerId
            };

            // The Hub permission is the role from the permissions popup, converted to the entry
            // permission type; a null role is passed through as is.
            if (DataSourceManager.IsHub)
            {
                VaultAccessRequest.HubVaultPermission = DaldevelHubDataSourceManager
                    .ConvertHubVaultRoleToHubEntryPermission(SelectedHubEntryRole.Role);
            }
        }

        private NSArray GetHubRoles()
        {
            if (!DataSourceManager.IsHub)
            {
                return new NSArray();
            }

            // Roles come from the current UI engine's data source, not from the Engine given to
            // this controller.
            List<Business.HubVaultRole> rolesList = Managers.EngineCurrencyManager.CurrentUIEngine.DataSource.Security.GetHubVaultRoles();
            // The last role in the returned list is removed before the models are built.
            rolesList.RemoveAt(rolesList.Count - 1);
            List<HubRoleModel> roles = new List<HubRoleModel>();
            foreach (HubVaultRole role in rolesList)
            {
                roles.Add(new HubRoleModel(role));
            }

            // If no role remains, one placeholder with a null role (shown as an empty name) is
            // added so the popup has an item.
            if (roles.Count < 1)
            {
                roles.Add(new HubRoleModel());
            }

            return NSArray.FromNSObjects(roles.ToArray());

        }

        private void LoadOwners()
        {
            // Outside Hub, owners are not resolved and the owner row is hidden.
            if (!DataSourceManager.IsHub)
            {
                hubOwnerRow.Visible = false;
                return;
            }

            // Reset so the row stays hidden unless the loop below finds an owner.
            HasOwners = false;

            List<Authorizer> owners = new List<Authorizer>();

            var ownerIds = accessRequestVault.RepositorySettings.VaultOwnerUsersAndRolesIDs;

            foreach (string ownerId in ownerIds)
            {
                // Lookups go through ConnectionManager.DataSource rather than this controller's
                // Engine.
                var dataSource = ConnectionManager.DataSource;
                var role = dataSource.Context.Role.GetRole(ownerId);
                // A role match takes precedence, and the user lookup is skipped for that ID.
                if (role is not null)
                {
                    owners.Add(new Authorizer(role.Display, role.ID, false));
                    continue;
                }
                
                // The current user is excluded, so a vault owned only by the requester yields no
                // owner.
                var user = dataSource.Context.User.GetUsersList(false)
                    .FirstOrDefault(u => string.Equals(u.ID.ToString(), ownerId) && u.ID != dataSource.Context.User?.UserID);

                if (user is not null)
                {
                    owners.Add(new Authorizer(user.Name, user.ID, false));
                }
            }

            // Sorted by each authorizer's string form, which gives a stable popup order.
            owners = owners.OrderBy(a => a.ToString()).ToList();

            List<AuthorizerModel> listOwnersModel = new List<AuthorizerModel>();
            foreach (Authorizer model in owners)
            {
                listOwnersModel.Add(new AuthorizerModel(model));
            }

            // The owner list is replaced only when at least one owner was found; otherwise the
            // existing list is kept and the row is hidden.
            if (listOwnersModel.Count > 0)
            {
                SetAvailableOwners(listOwnersModel);
                HasOwners = true;
            }


            hubOwnerRow.Visible = HasOwners;
        }


        /// <summary>
        /// The list must be non-empty because its first element becomes the selection. The
        /// Will/DidChangeValue pair on availableOwners makes the bound popup re-read its content.
        /// </summary>
        private void SetAvailableOwners(List<AuthorizerModel> list)
        {
            WillChangeValue("availableOwners");
            authorizers = list;
            DidChangeValue("availableOwners");

            SelectedOwner = list[0];
        }

        /// <summary>
        /// Popup item wrapping an Authorizer; it exposes the authorizer's name under the key
        /// "text", or an empty string when none is set.
        /// </summary>
        private class AuthorizerModel : NSObject
        {
            public AuthorizerModel()
            {
            }

            public AuthorizerModel(Authorizer authorizer)
            {
                Authorizer = authorizer;
            }

            public Authorizer Authorizer { get; set; }

            [Export("text")]
            public string Text
            {
                get
                {
                    if (Authorizer is null)
                    {
                        return string.Empty;
                    }

                    return Authorizer.Name;
                }
            }
        }

        /// <summary>
        /// Popup item wrapping a Hub vault role; it exposes the role name under the key "name", or
        /// an empty string when the role is null.
        /// </summary>
        private class HubRoleModel : NSObject
        {
            public HubRoleModel()
            {
                Role = null;
            }

            public HubRoleModel(HubVaultRole role)
            {
                Role = role;
            }

            public HubVaultRole Role { get; }

            [Export("name")]
            private string Name => Role?.Name ?? string.Empty;
        }
    }
}
