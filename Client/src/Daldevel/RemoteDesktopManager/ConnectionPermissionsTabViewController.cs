/*
 * Shows a tab of permission names, each paired with an icon for granted or denied, laid out in
 * three columns inside a box. It has two modes: built with a PermissionSet, the values are fixed
 * at construction; otherwise LoadPermissionInControls fills them from a connection's hub
 * permissions and role engine. LoadView calls LoadPermissionInControls(null) first so the
 * dictionaries hold every key before cells are built, then maps each key to its image cell.
 * RefreshView reads the dictionaries through those maps to swap icons and show one box, so
 * LoadView must run before RefreshView, and each load must add the same keys.
 */
using System.Collections.Generic;
using AppKit;
using CoreGraphics;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Utilities;
using Daldevel.UIGrid;

namespace Daldevel.RemoteDesktopManager
{
    public class ConnectionPermissionsTabViewController : BaseViewController
    {
        #region Private fields

        /// <summary>
        /// Width of each label cell; each grid column is a label, an icon and a spacer of
        /// SPACECELL_WIDTH.
        /// </summary>
        private const int LABEL_WIDTH = 200;
        private const int SPACECELL_WIDTH = 20;

        private UIBox boxHubPermissions;
        private UIBox boxPermissions;
        /// <summary>
        /// True only when built from a PermissionSet; it makes LoadPermissionInControls do nothing
        /// and hides the hub box.
        /// </summary>
        private readonly bool isPermissionSetView;

        /// <summary>
        /// Both cell maps are keyed by the same label strings as the matching value dictionaries,
        /// which RefreshView relies on to look values up.
        /// </summary>
        private readonly Dictionary<string, UIImageCell> hubPermissionCells = new Dictionary<string, UIImageCell>();
        private readonly Dictionary<string, UIImageCell> permissionCells = new Dictionary<string, UIImageCell>();
        /// <summary>
        /// Keys are display texts, so two rights with the same text would make Add throw an
        /// ArgumentException.
        /// </summary>
        private readonly Dictionary<string, bool> permissions = new Dictionary<string, bool>();
        private readonly Dictionary<string, bool> permissionsHub = new Dictionary<string, bool>();

        #endregion

        #region Constructors

        /// <summary>
        /// Connection mode: the dictionaries stay empty until LoadView calls
        /// LoadPermissionInControls.
        /// </summary>
        public ConnectionPermissionsTabViewController(ConnectionEngine engine) : base(engine)
        {
        }

        /// <summary>
        /// Permission-set mode: fills only the standard dictionary, so the hub dictionary stays
        /// empty and the hub box gets no cells.
        /// </summary>
        public ConnectionPermissionsTabViewController(ConnectionEngine engine, PermissionSet permissionSet) : base(engine)
        {
            isPermissionSetView = true;

            permissions.Clear();
            permissionsHub.Clear();
            
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.View), permissionSet.View);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.CreateEntries), permissionSet.Add);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.EditEntries), permissionSet.Edit);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.Delete), permissionSet.Delete);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.Move), permissionSet.Move);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewPassword), permissionSet.ViewPassword);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewSensitiveInformation), permissionSet.ViewSensitiveInformation);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ExecuteEntries), permissionSet.Execute);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.EditSecurity), permissionSet.EditSecurity);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewConnectionHistory), permissionSet.ConnectionHistory);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewPasswordHistory), permissionSet.PasswordHistory);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewAttachments), permissionSet.Attachment);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.Add_EditAttachments), permissionSet.EditAttachment);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewHandbook), permissionSet.Handbook);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.EditHandbook), permissionSet.EditHandbook);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.DeleteHandbookVersions), permissionSet.DeleteHandbook);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.EditGeneralInformation), permissionSet.EditInformation);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ExecuteRemoteTools), permissionSet.RemoteTools);
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ExecuteInventoryReport), permissionSet.Inventory);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refills both dictionaries with the same keys in the same order on every call; a null
        /// connection gives every value false. It only changes the data, so RefreshView must be
        /// called afterwards to update the icons.
        /// </summary>
        public void LoadPermissionInControls(Connection connection)
        {
            // In permission-set mode the values from the constructor are kept and are never
            // overwritten by connection data.
            if (isPermissionSetView)
            {
                return;
            }

            permissions.Clear();
            permissionsHub.Clear();
            
            // Taken before the null checks, so the data source's role engine is read even when
            // connection is null.
            var roleEngine = ConnectionManager.DataSource.Engine.Role;
            // The && short-circuits, so a null connection yields false without reading Hub.
            permissionsHub.Add(UIResources.lblViewVault, connection != null && connection.Hub.AggregatedUserPermissions.ViewEntries);
            permissionsHub.Add(UIResources.lblDeleteEntries, connection != null && connection.Hub.AggregatedUserPermissions.DeleteEntries);
            permissionsHub.Add(UIResources.lblViewSensitive, connection != null && connection.Hub.AggregatedUserPermissions.ViewSensitive);
            permissionsHub.Add(UIResources.lblViewEntryHistory, connection != null && connection.Hub.AggregatedUserPermissions.ViewEntryHistory);
            permissionsHub.Add(UIResources.lblAddEntries, connection != null && connection.Hub.AggregatedUserPermissions.AddEntries);
            // This one key comes from the enum text, not UIResources, and must still differ from
            // every other hub label.
            permissionsHub.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ExecuteEntries), connection != null && connection.Hub.AggregatedUserPermissions.ExecuteEntries);
            permissionsHub.Add(UIResources.lblViewPasswordHistory, connection != null && connection.Hub.AggregatedUserPermissions.ViewPasswordHistory);
            permissionsHub.Add(UIResources.lblManageDocumentation, connection != null && connection.Hub.AggregatedUserPermissions.ManageDocumentation);
            permissionsHub.Add(UIResources.lblManageAttachments, connection != null && connection.Hub.AggregatedUserPermissions.ManageAttachments);
            permissionsHub.Add(UIResources.lblTemporaryAccessApprover, connection != null && connection.Hub.AggregatedUserPermissions.TemporaryAccessApprover);
            permissionsHub.Add(UIResources.lblEditEntries, connection != null && connection.Hub.AggregatedUserPermissions.EditEntries);
            permissionsHub.Add(UIResources.lblViewPassword, connection != null && connection.Hub.AggregatedUserPermissions.ViewPassword);
            permissionsHub.Add(UIResources.lblViewSensitiveHistory, connection != null && connection.Hub.AggregatedUserPermissions.ViewSensitiveHistory);
            permissionsHub.Add(UIResources.lblEntryLogs, connection != null && connection.Hub.AggregatedUserPermissions.ViewEntryLogs);
            permissionsHub.Add(UIResources.lblForceCheckin, connection != null && connection.Hub.AggregatedUserPermissions.ForceCheckin);

            // Role-engine checks for the same rights as the PermissionSet constructor, with the
            // same keys, so one set of cells serves both modes.
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.View), connection != null && roleEngine.CanView(connection, true));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.CreateEntries), connection != null && roleEngine.CanAdd(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.EditEntries), connection != null && roleEngine.CanEdit(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.Delete), connection != null && roleEngine.CanDelete(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.Move), connection != null && roleEngine.CanMove(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewPassword), connection != null && roleEngine.CanViewPassword(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewSensitiveInformation), connection != null && roleEngine.CanViewSensitiveInformation(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ExecuteEntries), connection != null && roleEngine.CanExecute(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.EditSecurity), connection != null && roleEngine.CanEditSecurity(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewConnectionHistory), connection != null && roleEngine.CanViewConnectionHistory(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewPasswordHistory), connection != null && roleEngine.CanViewPasswordHistory(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewAttachments), connection != null && roleEngine.CanViewAttachment(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.Add_EditAttachments), connection != null && roleEngine.CanEditAttachment(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ViewHandbook), connection != null && roleEngine.CanViewHandbook(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.EditHandbook), connection != null && roleEngine.CanEditHandbook(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.DeleteHandbookVersions), connection != null && roleEngine.CanDeleteHandbook(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.EditGeneralInformation), connection != null && roleEngine.CanEditInformation(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ExecuteRemoteTools), connection != null && roleEngine.CanExecuteRemoteTools(connection));
            permissions.Add(LocalizationManager.GetEnumText(SecurityRoleRight.ExecuteInventoryReport), connection != null && roleEngine.CanExecuteInventoryReport(connection));
        }

        public override void LoadView()
        {
            base.LoadView();

            // Fills the dictionaries with all keys set to false so the layout can be built before
            // any connection is known; in permission-set mode it returns at once and keeps the
            // set's values.
            LoadPermissionInControls(null);

            var grid = new UIGrid.UIGrid(Class.Name);

            boxPermissions = grid.CreateBox(isPermissionSetView ? UIResources.lblPermissions : UIResources.gbMyPermissions);
                        
            // Rows per column. For the 19 standard rights, ceil(19 / 3) = 7, so the columns hold
            // 7, 7 and 5 entries.
            var lineNumber = (int)System.Math.Ceiling((decimal)permissions.Count / 3);
            var rows = new List<UIRow>();
            var rowIndex = 0;

            foreach (var item in permissions)
            {
                var labelCell = new UILabelCell(item.Key, LABEL_WIDTH) { RightPadding = 1 };

                // Every cell starts with the denied icon until RefreshView sets the real state.
                var imageCell = new UIImageCell(ImageResources.GetSvgSmallImage("Delete"));
                
                // The first lineNumber items each create a row. Later items append a further
                // label/icon/spacer group to an existing row, which fills the grid column by
                // column.
                if (rowIndex < rows.Count)
                {
                    var currentRow = rows[rowIndex];

                    currentRow.AddCells(labelCell, imageCell, new UISpaceCell(SPACECELL_WIDTH));
                }
                else
                {
                    rows.Add(boxPermissions.CreateStandardRow(labelCell, imageCell, new UISpaceCell(SPACECELL_WIDTH)));
                }

                // The cell is stored under its label so RefreshView can find the icon for each
                // dictionary value.
                permissionCells.Add(item.Key, imageCell);
                // Wraps back to the first row once a column is full. For 19 items with 7 rows,
                // item 8 goes back to row 0 in the second column.
                rowIndex = (rowIndex + 1) % lineNumber;
            }

            // The hub list has 15 keys in connection mode, giving 5 rows in 3 full columns. In
            // permission-set mode it is empty, so this is 0, but the loop body never runs and the
            // modulo by zero is never reached.
            lineNumber = (int)System.Math.Ceiling((decimal)permissionsHub.Count / 3);
            rows = new List<UIRow>();
            rowIndex = 0;
            
            // Created in both modes; in permission-set mode it has no rows and RefreshView keeps
            // it hidden.
            boxHubPermissions = grid.CreateBox(UIResources.gbMyPermissions);

            foreach (var item in permissionsHub)
            {
                var labelCell = new UILabelCell(item.Key, LABEL_WIDTH) { RightPadding = 1 };

                var imageCell = new UIImageCell(ImageResources.GetSvgSmallImage("Delete"));
                
                if (rowIndex < rows.Count)
                {
                    var currentRow = rows[rowIndex];

                    currentRow.AddCells(labelCell, imageCell, new UISpaceCell(SPACECELL_WIDTH));
                }
                else
                {
                    rows.Add(boxHubPermissions.CreateStandardRow(labelCell, imageCell, new UISpaceCell(SPACECELL_WIDTH)));
                }

                hubPermissionCells.Add(item.Key, imageCell);
                rowIndex = (rowIndex + 1) % lineNumber;
            }

            grid.EmbedUnder(View, null, null);

            // Permission-set values are already known, so the view is sized from the grid with 50
            // points removed and the icons are filled at once. In connection mode the size is
            // fixed at 700 by 500 and the icons stay denied until a caller loads a connection and
            // refreshes.
            if (isPermissionSetView)
            {
                var size = grid.GetMinimumSize();
                size.Height -= 50;
                
                View.PreferredSize = size;

                RefreshView();
            }
            else
            {
                View.PreferredSize = new CGSize(700, 500);
            }

            // When shown inside a dialog host, its cancel button is hidden.
            if (DialogHost != null)
            {
                DialogHost.CancelButton.Hidden = true;
            }
        }

        /// <summary>
        /// Shows only one of the two boxes. It needs the boxes and cell maps that LoadView creates,
        /// and every cell key must exist in its dictionary, or the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        public void RefreshView()
        {
            // Hub permissions are shown only for a hub data source outside permission-set mode;
            // every other case uses the standard role-based list.
            if (DataSourceManager.IsHub && !isPermissionSetView)
            {
                boxHubPermissions.Visible = true;
                boxPermissions.Visible = false;
                
                foreach (var item in hubPermissionCells)
                {
                    // A true value shows the darker "Success" icon, and a false value shows the
                    // same "Delete" icon the cells start with.
                    item.Value.NativeImage.Image = permissionsHub[item.Key] ? ImageResources.GetSvgSmallImage("Success", ImagePaletteType.Darker, ImageEffect.Neutral) : ImageResources.GetSvgSmallImage("Delete");
                }
            }
            else
            {
                boxHubPermissions.Visible = false;
                boxPermissions.Visible = true;
                
                foreach (var item in permissionCells)
                {
                    // Same icon choice as for the hub list, applied to the standard permission
                    // cells.
                    item.Value.NativeImage.Image = permissions[item.Key] ? ImageResources.GetSvgSmallImage("Success", ImagePaletteType.Darker, ImageEffect.Neutral) : ImageResources.GetSvgSmallImage("Delete");
                }
            }
        }
        #endregion
    }
}
