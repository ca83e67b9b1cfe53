/*
 * Drives a permissions dashboard for one connection. LoadConnectionInControls stores the
 * connection and then fills three areas: the vault members list, the configured permission buckets
 * and an embedded per-user permissions view. Rows are NSObject wrappers whose exported keys feed
 * two array controllers, turning each permission right into a label and a status icon. The
 * connection field is shared state read by every loader and by the double-click handler, so
 * LoadConnectionInControls must run before any of them. A double-click opens the permission editor
 * as a sheet, saves the connection and rebuilds the configured list.
 */
using System;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PermissionsDashBoardViewController")]
    public class PermissionsDashBoardViewController : BaseViewController
    {
        /// <summary>
        /// Row model for the vault users list; each exported key reads straight from the wrapped
        /// repository assignment, so values reflect the entity at the moment the binding asks for
        /// them.
        /// </summary>
        class VaultUsersRoles : NSObject
        {
            public RepositoryAssignmentEntity Entity { private get; init; }

            #region Exported Properties

            /// <summary>
            /// Returns the success icon only for administrators and null otherwise, so the
            /// administrator column stays empty for ordinary members.
            /// </summary>
            [Export("administrator")]
            public NSImage IsAdministrator
                => Entity.IsAdministrator ? ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success) : null;

            [Export("image")]
            public NSImage Image => Entity.Image;

            [Export("name")]
            public string Name => Entity.Name;

            [Export("type")]
            public string Type => Entity.TypeName;

            #endregion
        }

        /// <summary>
        /// Row model for the configured permissions list: each permission has a text key and a
        /// matching Image key computed from the same PermissionBucketRight, so both describe one
        /// right. Several keys differ from the right they read: connect uses Execute, entryHistory
        /// uses ConnectionHistory, deletePermissions uses Delete, editPermissions uses
        /// EditSecurity, editAsset uses EditInformation, viewAttachments uses Attachment and
        /// viewDocumentations uses Handbook.
        /// </summary>
        class PermissionAnalyzer : NSObject
        {
            public PermissionBucket Bucket { get; init; }

            public PermissionInfo PermissionInfo { get; init; }
            [Export("add")]
            public string Add => GetPermissionString(PermissionInfo.Add);
            [Export("addImage")]
            public NSImage addImage => GetPermissionImage(PermissionInfo.Add);
            [Export("connect")]
            public string Connect => GetPermissionString(PermissionInfo.Execute);
            [Export("connectImage")]
            public NSImage ConnectImage => GetPermissionImage(PermissionInfo.Execute);
            [Export("deleteDocumentations")]
            public string DeleteDocumentations => GetPermissionString(PermissionInfo.DeleteHandbook);
            [Export("deleteDocumentationsImage")]
            public NSImage DeleteDocumentationsImage => GetPermissionImage(PermissionInfo.DeleteHandbook);
            [Export("deleteImage")]
            public NSImage DeleteImage => GetPermissionImage(PermissionInfo.Delete);
            [Export("deletePermissions")]
            public string DeletePermissions => GetPermissionString(PermissionInfo.Delete);
            [Export("edit")]
            public string Edit => GetPermissionString(PermissionInfo.Edit);
            [Export("editAsset")] public string EditAsset => GetPermissionString(PermissionInfo.EditInformation);
            [Export("editAssetImage")]
            public NSImage EditAssetImage => GetPermissionImage(PermissionInfo.EditInformation);
            [Export("editAttachments")]
            public string EditAttachments => GetPermissionString(PermissionInfo.EditAttachment);
            [Export("editAttachmentsImage")]
            public NSImage EditAttachmentsImage => GetPermissionImage(PermissionInfo.EditAttachment);
            [Export("editDocumentations")]
            public string EditDocumentations => GetPermissionString(PermissionInfo.EditHandbook);
            [Export("editDocumentationsImage")]
            public NSImage EditDocumentationsImage => GetPermissionImage(PermissionInfo.EditHandbook);
            [Export("editImage")]
            public NSImage EditImage => GetPermissionImage(PermissionInfo.Edit);

            [Export("editPermissions")]
            public string EditPermission => GetPermissionString(PermissionInfo.EditSecurity);
            [Export("editPermissionsImage")]
            public NSImage EditPermissionsImage => GetPermissionImage(PermissionInfo.EditSecurity);
            [Export("entryHistory")]
            public string EntryHistory => GetPermissionString(PermissionInfo.ConnectionHistory);
            [Export("entryHistoryImage")]
            public NSImage EntryHistoryImage => GetPermissionImage(PermissionInfo.ConnectionHistory);
            [Export("image")]
            public NSImage Image => PermissionInfo.Image;
            [Export("move")]
            public string Move => GetPermissionString(PermissionInfo.Move);
            [Export("moveImage")]
            public NSImage MoveImage => GetPermissionImage(PermissionInfo.Move);
            [Export("name")]
            public string Name => PermissionInfo.DisplayName;
            [Export("passwordHistory")]
            public string PasswordHistory => GetPermissionString(PermissionInfo.PasswordHistory);
            [Export("passwordHistoryImage")]
            public NSImage PasswordHistoryImage => GetPermissionImage(PermissionInfo.PasswordHistory);
            [Export("remoteTools")]
            public string RemoteTools => GetPermissionString(PermissionInfo.RemoteTools);
            [Export("remoteToolsImage")]
            public NSImage RemoteToolsImage => GetPermissionImage(PermissionInfo.RemoteTools);
            [Export("view")]
            public string View => GetPermissionString(PermissionInfo.View);
            [Export("viewAttachments")]
            public string ViewAttachments => GetPermissionString(PermissionInfo.Attachment);

            [Export("viewAttachmentsImage")]
            public NSImage ViewAttachmentsImage => GetPermissionImage(PermissionInfo.Attachment);

            [Export("viewDocumentations")]
            public string ViewDocumentations => GetPermissionString(PermissionInfo.Handbook);
            [Export("viewDocumentationsImage")]
            public NSImage ViewDocumentationsImage => GetPermissionImage(PermissionInfo.Handbook);
            [Export("viewImage")]
            public NSImage ViewImage => GetPermissionImage(PermissionInfo.View);

            [Export("viewPassword")]
            public string ViewPassword => GetPermissionString(PermissionInfo.ViewPassword);
            [Export("viewPasswordImage")]
            public NSImage ViewPasswordImage => GetPermissionImage(PermissionInfo.ViewPassword);
            [Export("viewSensitive")]
            public string ViewSensitive => GetPermissionString(PermissionInfo.ViewSensitiveInformation);

            [Export("viewSensitiveImage")]
            public NSImage ViewSensitiveImage => GetPermissionImage(PermissionInfo.ViewSensitiveInformation);

            /// <summary>
            /// Maps a right to an icon: plain, inherited and default values share the primary
            /// contact icon. Custom allows get the success icon, and custom or inherited denials
            /// get the orange contact icon. Explicit denials get the error delete icon, and any
            /// value not listed falls to the error-coloured contact icon.
            /// </summary>
            private Daldevel.Drawing.Image GetPermissionImage(PermissionBucketRight permissionBucketRight)
            {
                switch (permissionBucketRight.Value)
                {
                    case PermissionBucketRightType.Allowed:
                    case PermissionBucketRightType.AllowedInherited:
                    case PermissionBucketRightType.AllowedDefaultValue:
                    // DisallowedDefaultValue is grouped with the allowed cases here, so its icon
                    // matches an allowed right while GetPermissionString labels it as disallowed.
                    case PermissionBucketRightType.DisallowedDefaultValue:
                        return ImageResources.GetSvgSmallImage(SvgNames.Contact, ImagePaletteType.Primary);

                    case PermissionBucketRightType.AllowedCustom:
                        return ImageResources.GetSvgSmallImage(SvgNames.Success, ImagePaletteType.Success);
                  
                    case PermissionBucketRightType.DisallowedCustom:
                    case PermissionBucketRightType.DisallowedInherited:
                        return ImageResources.GetSvgSmallImage(SvgNames.Contact, ImagePaletteType.Orange);

                    case PermissionBucketRightType.DisallowedExplicit:
                        return ImageResources.GetSvgSmallImage(SvgNames.Delete, ImagePaletteType.Error);
                  
                    default:
                        return ImageResources.GetSvgSmallImage(SvgNames.Contact, ImagePaletteType.Error);
                }
            }
            /// <summary>
            /// Builds the label from UI resources, appending a qualifier in parentheses; for
            /// example AllowedCustom yields the allowed label followed by the custom label in
            /// brackets. AllowedDefaultValue is labelled as inherited, while DisallowedDefaultValue
            /// gets the default qualifier.
            /// </summary>
            private string GetPermissionString(PermissionBucketRight permissionBucketRight)
            {
                switch (permissionBucketRight.Value)
                {
                    case PermissionBucketRightType.Allowed:
                        return UIResources.lblAllowed;

                    case PermissionBucketRightType.AllowedInherited:
                    case PermissionBucketRightType.AllowedDefaultValue:
                        return $"{UIResources.lblAllowed} ({UIResources.lblInherited})";

                    case PermissionBucketRightType.DisallowedDefaultValue:
                        return $"{UIResources.lblDisallowed} ({UIResources.lblDefault})";

                    case PermissionBucketRightType.AllowedCustom:
                        return $"{UIResources.lblAllowed} ({UIResources.lblCustom})";

                    case PermissionBucketRightType.DisallowedCustom:
                    case PermissionBucketRightType.DisallowedInherited:
                        return $"{UIResources.lblDisallowed} ({UIResources.lblInherited})";
              
                    // Covers DisallowedExplicit and any unlisted value with the bare disallowed
                    // label, so explicit denials carry no qualifier.
                    default:
                        return UIResources.lblDisallowed;
                }
            }
        }
        /// <summary>
        /// The connection whose permissions are shown; it is set only by LoadConnectionInControls
        /// and read by every loader and by the double-click handler, so that method must run first.
        /// </summary>
        private Connection connection;

        public PermissionsDashBoardViewController (NativeHandle handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public PermissionsDashBoardViewController (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Creates the controller from the PermissionsDashBoardView nib in the main bundle for the
        /// given engine, which supplies Engine to the analyzer and the child controllers below.
        /// </summary>
        public PermissionsDashBoardViewController (ConnectionEngine engine) : base (engine, "PermissionsDashBoardView", NSBundle.MainBundle)
        {
        }

        /// <summary>
        /// Hides the base View with a cast to the concrete view type; the cast throws
        /// InvalidCastException if the loaded view is of another class.
        /// </summary>
        public new PermissionsDashBoardView View => (PermissionsDashBoardView)base.View;

        public void LoadConnectionInControls(Connection connection)
        {
            this.connection = connection;

            // Each loader reads the field set above and refills its own area. Calling this again
            // with another connection therefore refreshes the configured list and the embedded
            // view, and the vault list only when its access check passes.
            LoadVaultUsersRoles();
            LoadConfiguredPermissions();
            LoadMyPermissionsView();
        }
        void LoadConfiguredPermissions()
        {
            // The formatter given to the analyzer resolves variables in each item's name through
            // VariableManager with this controller's engine, passing the item itself as the last
            // argument.
            var analyzer = new PermissionAnalyzerManager(Engine, c =>
            {
                return VariableManager.FormatAddhoc(Engine, c.Name, false, c);
            });
            var result = analyzer.GetPermissionOverview(connection);

            // A fresh array replaces the controller's content on each call, so reloading after an
            // edit discards the earlier rows instead of appending to them.
            var arr = new NSMutableArray();
            foreach (var bucket in result.Buckets)
            {
                // ToPermissionInfo is given SetImageContent, which chooses an icon from the
                // bucket's kind.
                var obj = new PermissionAnalyzer
                {
                    Bucket = bucket,
                    PermissionInfo = bucket.ToPermissionInfo(SetImageContent)
                };
                arr.Add(obj);
            }
            ACConfiguredPermissions.Content = arr;
        }
        void LoadMyPermissionsView()
        {
            // Removes any previously embedded child view, so repeated loads do not stack copies
            // inside the container.
            foreach (var view in myPermissionsView.Subviews)
            {
                view.RemoveFromSuperview();
            }

            var view1 = new ConnectionPermissionsTabViewController(Engine);
            myPermissionsView.AddSubview(view1.View);
            // Autoresizing-mask constraints are turned off so the four edge constraints below
            // alone determine the child's frame; left on, they would conflict with those
            // constraints.
            view1.View.TranslatesAutoresizingMaskIntoConstraints = false;
            // The connection is loaded into the child before RefreshView, so the refresh works on
            // this connection.
            view1.LoadPermissionInControls(connection);
            view1.RefreshView();
            // Pins all four edges with multiplier 1 and constant 0, so the child fills
            // myPermissionsView exactly and follows it when it resizes.
            myPermissionsView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(view1.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, myPermissionsView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(view1.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, myPermissionsView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(view1.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, myPermissionsView, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(view1.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, myPermissionsView, NSLayoutAttribute.Left, 1, 0),
            });
        }
        void LoadVaultUsersRoles()
        {
            // Vault members are listed only for data source connections and only when the current
            // role has the AccessSecurity right; otherwise ACVaultUsers keeps whatever content it
            // already had.
            if (connection.ConnectionType == ConnectionType.DataSource && Engine.Role.HasAccess(SecurityRoleDataSourceRight.AccessSecurity))
            {
                var ds = ConnectionManager.DataSource;

                // Fetches role assignments for the current repository and keeps only members,
                // materializing them once into an array before the rows are built.
                var invitations = ds.Context.GetRepositoryUserRoles(RepositoryManager.RepositoryID)
                    .Where(entity => entity.IsMember).ToArray();
                var arr = new NSMutableArray();

                foreach (var invitation in invitations)
                {
                    arr.Add(new VaultUsersRoles()
                    {
                        Entity = invitation,
                    });
                }
                ACVaultUsers.Content = arr;
            }
        }
        /// <summary>
        /// Picks the bucket icon by kind: security and macro buckets get fixed SVGs and roles get a
        /// generic role avatar. Any other kind gets a user avatar built from the bucket's display
        /// name, email and gravatar email.
        /// </summary>
        Drawing.Image SetImageContent(PermissionBucket item)
        {
            switch (item.Kind)
            {
                case PermissionBucketKind.Security:
                    return ImageResources.GetSvgSmallImage(SvgNames.Security, ImagePaletteType.Security);
                    
                case PermissionBucketKind.Macro:
                    return ImageResources.GetSvgSmallImage(SvgNames.CommandLine, ImagePaletteType.Security);

                case PermissionBucketKind.Role:
                    return AvatarManager.GetRoleSmallImage();
                    
                default:
                    return AvatarManager.GetUserSmallImage(item.DisplayName, item.Email, item.GravatarEmail);
            }
        }
        /// <summary>
        /// Double-click handler: it shows the permission editor as a sheet for this connection,
        /// then saves the connection and rebuilds the configured list.
        /// </summary>
        [Action("TableViewDoubleClick:")]
        void TableViewDoubleClick(NSObject sender)
        {
            // The using declaration keeps the editor alive until the method ends, after the save
            // and the reload, and disposes it then.
            using var form = new ConnectionPermissionsViewController(Engine, ConnectionEditMode.Edit, connection);
            DialogHelper.RunSheetForController(form);

            // Saves through the current UI engine's data source rather than this controller's
            // Engine; the save runs whatever the sheet's outcome.
            ConnectionManager.SaveConnection(EngineCurrencyManager.CurrentUIEngine.DataSource, connection, null, true, true);
            // Only the configured permissions list is rebuilt; the vault users and the embedded
            // per-user view stay as they were.
            LoadConfiguredPermissions();
        }
        /// <summary>
        /// Disposes each outlet and sets it to null; the null checks let this run more than once
        /// without touching objects that were already released.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (ACConfiguredPermissions != null)
            {
                ACConfiguredPermissions.Dispose();
                ACConfiguredPermissions = null;
            }

            if (ACVaultUsers != null)
            {
                ACVaultUsers.Dispose();
                ACVaultUsers = null;
            }

            if (myPermissionsView != null)
            {
                myPermissionsView.Dispose();
                myPermissionsView = null;
            }            
        }

        /// <summary>
        /// Array controller whose content is replaced with PermissionAnalyzer rows by
        /// LoadConfiguredPermissions.
        /// </summary>
        [Outlet]
        AppKit.NSArrayController ACConfiguredPermissions { get; set; }


        /// <summary>
        /// Array controller filled with VaultUsersRoles rows when the access check in
        /// LoadVaultUsersRoles passes.
        /// </summary>
        [Outlet]
        AppKit.NSArrayController ACVaultUsers { get; set; }

        /// <summary>
        /// Container that hosts the embedded ConnectionPermissionsTabViewController view, cleared
        /// and refilled on each load.
        /// </summary>
        [Outlet]
        AppKit.NSView myPermissionsView { get; set; }
    }
}
