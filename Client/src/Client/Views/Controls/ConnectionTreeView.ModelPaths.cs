/*
 * Defines the tree model's column layout for the connection tree view: an int-backed enum of model
 * column indexes, two lookups from those indexes to fixed English names and to localized titles,
 * and the storage types of the first eight model columns. In navigation-tree mode, each model
 * change moves the icon renderer, and the selection checkbox when it is shown, out of the column
 * that held them and into the first column. That keeps both cells to the left of the name. The
 * rest is small glue: an explicit ExpandAll for the interface, a popup-menu handler that raises
 * the right-click event, a column-change handler that refreshes the view, and helpers that cast
 * the tag stored at a tree path to a string tag value, a favorite folder or a connection entry.
 */
using Client.Presenters.ModuleView;
using Daldevel.RemoteDesktopManager.Properties;
using Client.ViewModels;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using GLib;
using Gtk;
using System;
using System.Collections.Generic;

namespace Client.Views.Controls
{
    public partial class ConnectionTreeView : TreeView, ITreeConnectionSource
    {
        /// <summary>
        /// Each value is a tree model column index, and the base is int so values can be cast for
        /// SetAttributes. The first eight (Image through Selected, 0 to 7) are the columns whose
        /// types ConnectionTreeTypes lists, in the same order; the rest name optional grid columns.
        /// </summary>
        public enum ConnectionTreeViewColumnID : int
        {
            /// <summary>
            /// Index 0 holds a Gdk.Pixbuf, which OnModelChanged binds to the "pixbuf" attribute of
            /// the icon renderer.
            /// </summary>
            Image,
            Name,
            Value,
            Visible,
            Editable,
            Color,
            /// <summary>
            /// Index 6 feeds the checkbox's "activatable" attribute, so a row with false here shows
            /// a checkbox that cannot be toggled.
            /// </summary>
            SelectedVisible,
            /// <summary>
            /// Index 7 feeds the checkbox's "active" attribute, that is, whether the row is ticked.
            /// </summary>
            Selected,
            Parameter,
            Description,
            Host,
            Username,
            AlternateHosts,
            AttachmentCount,
            HandbookCount,
            TaskCount,
            Company,
            ConnectionType,
            CustomField1,
            CustomField2,
            CustomField3,
            CustomField4,
            CustomField5,
            IsVirtualMachine,
            Details,
            Domain,
            DynamicCredential,
            Expiration,
            IPAddress,
            LastInventoryLoad,
            MAC,
            Manufacturer,
            ModelInformation,
            CustomerNumber,
            OS,
            Permission,
            Rack,
            Serial,
            Site,
            SpecificSettings,
            Status,
            StatusMessage,
            Tag,
            URL,
            Version,
            Repository,
            ServerFeatureRoles,
            CreationDateTime,
            UpdateDateTime,
            IsAvailable,

            // Other names the row code uses for the columns above. None is what FirstOrDefault
            // gives for a title that no column has (the default key).
            None = Image,
            /// <summary>
            /// Shares index 2 with Value, whose model type is GLib.Value, so both names read and
            /// write the same cell; a switch on this enum cannot list both as case labels.
            /// </summary>
            Connection = Value,
            IsEditable = Editable,
            /// <summary>
            /// Shares index 6 with SelectedVisible, so setting IsResolving on a row also changes
            /// whether its checkbox can be activated.
            /// </summary>
            IsResolving = SelectedVisible,
        }

        /// <summary>
        /// Fixed, non-localized names keyed by column. The seven model-only columns (Image, Value,
        /// Visible, Editable, Color, SelectedVisible, Selected) all map to the empty string, so a
        /// reverse lookup by "" matches several keys. Some values differ from the enum names, for
        /// example HandbookCount is "Documentation Count" and Repository is "Vaults", so match on
        /// the values here. Reading a key through the indexer throws KeyNotFoundException if that
        /// key is missing.
        /// </summary>
        public static readonly Dictionary<ConnectionTreeViewColumnID, string> ColumnNameDictionary = new Dictionary<ConnectionTreeViewColumnID, string>
        {
            { ConnectionTreeViewColumnID.Image, string.Empty },
            { ConnectionTreeViewColumnID.Name, "Name" },
            { ConnectionTreeViewColumnID.Value, string.Empty },
            { ConnectionTreeViewColumnID.Visible, string.Empty },
            { ConnectionTreeViewColumnID.Editable, string.Empty },
            { ConnectionTreeViewColumnID.Color, string.Empty },
            { ConnectionTreeViewColumnID.SelectedVisible, string.Empty },
            { ConnectionTreeViewColumnID.Selected, string.Empty },
            { ConnectionTreeViewColumnID.Parameter, "Parameter" },
            { ConnectionTreeViewColumnID.Description, "Description" },
            { ConnectionTreeViewColumnID.Host, "Host" },
            { ConnectionTreeViewColumnID.Username, "Username" },
            { ConnectionTreeViewColumnID.AlternateHosts, "Alternate Hosts" },
            { ConnectionTreeViewColumnID.AttachmentCount, "Attachment Count" },
            { ConnectionTreeViewColumnID.HandbookCount, "Documentation Count" },
            { ConnectionTreeViewColumnID.TaskCount, "Task Count" },
            { ConnectionTreeViewColumnID.Company, "Company" },
            { ConnectionTreeViewColumnID.ConnectionType, "Connection Type" },
            { ConnectionTreeViewColumnID.CustomField1, "Custom Field 1" },
            { ConnectionTreeViewColumnID.CustomField2, "Custom Field 2" },
            { ConnectionTreeViewColumnID.CustomField3, "Custom Field 3" },
            { ConnectionTreeViewColumnID.CustomField4, "Custom Field 4" },
            { ConnectionTreeViewColumnID.CustomField5, "Custom Field 5" },
            { ConnectionTreeViewColumnID.IsVirtualMachine, "Is Virtual Machine" },
            { ConnectionTreeViewColumnID.Details, "Details" },
            { ConnectionTreeViewColumnID.Domain, "Domain" },
            { ConnectionTreeViewColumnID.DynamicCredential, "Dynamic Credential" },
            { ConnectionTreeViewColumnID.Expiration, "Expiration" },
            { ConnectionTreeViewColumnID.IPAddress, "IP Address" },
            { ConnectionTreeViewColumnID.LastInventoryLoad, "Last System Information Load" },
            { ConnectionTreeViewColumnID.MAC, StaticResources.MAC },
            { ConnectionTreeViewColumnID.Manufacturer, "Manufacturer" },
            { ConnectionTreeViewColumnID.ModelInformation, "Model Information" },
            { ConnectionTreeViewColumnID.CustomerNumber, "Customer #" },
            { ConnectionTreeViewColumnID.OS, "OS" },
            { ConnectionTreeViewColumnID.Permission, "Permissions" },
            { ConnectionTreeViewColumnID.Rack, "Rack" },
            { ConnectionTreeViewColumnID.Serial, "Serial" },
            { ConnectionTreeViewColumnID.Site, "Site" },
            { ConnectionTreeViewColumnID.SpecificSettings, "Specific Settings" },
            { ConnectionTreeViewColumnID.Status, "Status" },
            { ConnectionTreeViewColumnID.StatusMessage, "Status Message" },
            { ConnectionTreeViewColumnID.Tag, "Tag" },
            { ConnectionTreeViewColumnID.URL, "URL" },
            { ConnectionTreeViewColumnID.Version, "Version" },
            { ConnectionTreeViewColumnID.Repository, "Vaults" },
            { ConnectionTreeViewColumnID.ServerFeatureRoles, "Server Roles" },
            { ConnectionTreeViewColumnID.CreationDateTime, "Creation Date" },
            { ConnectionTreeViewColumnID.UpdateDateTime, "Last Update" },
            { ConnectionTreeViewColumnID.IsAvailable, "Availability" },
        };

        /// <summary>
        /// Same keys as ColumnNameDictionary, but the values are the localized resource strings
        /// shown as column headers; MAC and URL take their text from StaticResources instead of
        /// UIResources. A column added to the enum needs an entry in both dictionaries, or an
        /// indexer read of it throws KeyNotFoundException.
        /// </summary>
        public static readonly Dictionary<ConnectionTreeViewColumnID, string> ColumnTitleDictionary = new Dictionary<ConnectionTreeViewColumnID, string>
        {
            { ConnectionTreeViewColumnID.Image, string.Empty },
            { ConnectionTreeViewColumnID.Name, Daldevel.RemoteDesktopManager.Properties.UIResources.lblName },
            { ConnectionTreeViewColumnID.Value, string.Empty },
            { ConnectionTreeViewColumnID.Visible, string.Empty },
            { ConnectionTreeViewColumnID.Editable, string.Empty },
            { ConnectionTreeViewColumnID.Color, string.Empty },
            { ConnectionTreeViewColumnID.SelectedVisible, string.Empty },
            { ConnectionTreeViewColumnID.Selected, string.Empty },
            { ConnectionTreeViewColumnID.Parameter, Daldevel.RemoteDesktopManager.Properties.UIResources.lblParameter },
            { ConnectionTreeViewColumnID.Description, Daldevel.RemoteDesktopManager.Properties.UIResources.lblDescription },
            { ConnectionTreeViewColumnID.Host, Daldevel.RemoteDesktopManager.Properties.UIResources.lblHost },
            { ConnectionTreeViewColumnID.Username, Daldevel.RemoteDesktopManager.Properties.UIResources.lblUserName },
            { ConnectionTreeViewColumnID.AlternateHosts, Daldevel.RemoteDesktopManager.Properties.UIResources.gbAlternateHost },
            { ConnectionTreeViewColumnID.AttachmentCount, Daldevel.RemoteDesktopManager.Properties.UIResources.gbAttachmentCountLabel },
            { ConnectionTreeViewColumnID.HandbookCount, Daldevel.RemoteDesktopManager.Properties.UIResources.gbHandbookCountLabel },
            { ConnectionTreeViewColumnID.TaskCount, Daldevel.RemoteDesktopManager.Properties.UIResources.gbTodoOpenCount },
            { ConnectionTreeViewColumnID.Company, Daldevel.RemoteDesktopManager.Properties.UIResources.lblCompany },
            { ConnectionTreeViewColumnID.ConnectionType, Daldevel.RemoteDesktopManager.Properties.UIResources.lblConnectionType },
            { ConnectionTreeViewColumnID.CustomField1, Daldevel.RemoteDesktopManager.Properties.UIResources.gbCustomField1 },
            { ConnectionTreeViewColumnID.CustomField2, Daldevel.RemoteDesktopManager.Properties.UIResources.gbCustomField2 },
            { ConnectionTreeViewColumnID.CustomField3, Daldevel.RemoteDesktopManager.Properties.UIResources.gbCustomField3 },
            { ConnectionTreeViewColumnID.CustomField4, Daldevel.RemoteDesktopManager.Properties.UIResources.gbCustomField4 },
            { ConnectionTreeViewColumnID.CustomField5, Daldevel.RemoteDesktopManager.Properties.UIResources.gbCustomField5 },
            { ConnectionTreeViewColumnID.IsVirtualMachine, Daldevel.RemoteDesktopManager.Properties.UIResources.gbIsVirtualMachineLabel },
            { ConnectionTreeViewColumnID.Details, Daldevel.RemoteDesktopManager.Properties.UIResources.lblDetails },
            { ConnectionTreeViewColumnID.Domain, Daldevel.RemoteDesktopManager.Properties.UIResources.lblDomain },
            { ConnectionTreeViewColumnID.DynamicCredential, Daldevel.RemoteDesktopManager.Properties.UIResources.gbDynamicCredential },
            { ConnectionTreeViewColumnID.Expiration, Daldevel.RemoteDesktopManager.Properties.UIResources.lblExpiration },
            { ConnectionTreeViewColumnID.IPAddress, Daldevel.RemoteDesktopManager.Properties.UIResources.lblIPAddress },
            { ConnectionTreeViewColumnID.LastInventoryLoad, Daldevel.RemoteDesktopManager.Properties.UIResources.gbLastLoadFromInventoryDate },
            { ConnectionTreeViewColumnID.MAC, StaticResources.MAC },
            { ConnectionTreeViewColumnID.Manufacturer, Daldevel.RemoteDesktopManager.Properties.UIResources.lblManufacturer },
            { ConnectionTreeViewColumnID.ModelInformation, Daldevel.RemoteDesktopManager.Properties.UIResources.lblModelInformation },
            { ConnectionTreeViewColumnID.CustomerNumber, Daldevel.RemoteDesktopManager.Properties.UIResources.lblCustomerNumber },
            { ConnectionTreeViewColumnID.OS, Daldevel.RemoteDesktopManager.Properties.UIResources.lblOS },
            { ConnectionTreeViewColumnID.Permission, Daldevel.RemoteDesktopManager.Properties.UIResources.lblPermissions },
            { ConnectionTreeViewColumnID.Rack, Daldevel.RemoteDesktopManager.Properties.UIResources.lblRack },
            { ConnectionTreeViewColumnID.Serial, Daldevel.RemoteDesktopManager.Properties.UIResources.lblSerial },
            { ConnectionTreeViewColumnID.Site, Daldevel.RemoteDesktopManager.Properties.UIResources.lblSite },
            { ConnectionTreeViewColumnID.SpecificSettings, Daldevel.RemoteDesktopManager.Properties.UIResources.lblSpecificSettings },
            { ConnectionTreeViewColumnID.Status, Daldevel.RemoteDesktopManager.Properties.UIResources.lblStatus },
            { ConnectionTreeViewColumnID.StatusMessage, Daldevel.RemoteDesktopManager.Properties.UIResources.gbStatusMessage },
            { ConnectionTreeViewColumnID.Tag, Daldevel.RemoteDesktopManager.Properties.UIResources.lblTag },
            { ConnectionTreeViewColumnID.URL, StaticResources.Url },
            { ConnectionTreeViewColumnID.Version, Daldevel.RemoteDesktopManager.Properties.UIResources.lblVersion },
            { ConnectionTreeViewColumnID.Repository, Daldevel.RemoteDesktopManager.Properties.UIResources.gbRepositories },
            { ConnectionTreeViewColumnID.ServerFeatureRoles, Daldevel.RemoteDesktopManager.Properties.UIResources.gbServerFeatureRoles },
            { ConnectionTreeViewColumnID.CreationDateTime, Daldevel.RemoteDesktopManager.Properties.UIResources.lblCreationDate },
            { ConnectionTreeViewColumnID.UpdateDateTime, Daldevel.RemoteDesktopManager.Properties.UIResources.lblLastUpdate },
            { ConnectionTreeViewColumnID.IsAvailable, Daldevel.RemoteDesktopManager.Properties.UIResources.lblAvailability },
        };

        /// <summary>
        /// Explicit interface member that forwards to Gtk's TreeView.ExpandAll, so callers through
        /// ITreeConnectionSource expand every row of this view.
        /// </summary>
        void ITreeConnectionSource.ExpandAll()
        {
            ExpandAll();
        }

        /// <summary>
        /// Element i is the storage type of model column i, matching enum values 0 to 7: Image is a
        /// Pixbuf, Name a string, Value a GLib.Value, Color a Gdk.RGBA, and the other four are
        /// bools. Reordering those enum members without reordering this array would bind cells to
        /// columns of the wrong type.
        /// </summary>
        private static readonly Type[] ConnectionTreeTypes = { typeof(Gdk.Pixbuf), typeof(string), typeof(GLib.Value), typeof(bool), typeof(bool), typeof(Gdk.RGBA), typeof(bool), typeof(bool) };

        #region LoadView

        /// <summary>
        /// Popup-menu request handler; it passes this view to OnTreeRightClick, and the
        /// null-conditional call makes it a no-op when nothing is subscribed.
        /// </summary>
        private void RequestViewPopupMenu(object o, PopupMenuArgs args)
        {
            OnTreeRightClick?.Invoke(this);
        }

        /// <summary>
        /// After the model changes, rebuilds the icon cell, and the checkbox cell when
        /// showSelectCheckBox is set, inside Columns[0]. The old renderers are removed from
        /// CurrentImageColumn and disposed, and fresh ones are packed and bound to model columns 0,
        /// 6 and 7.
        /// </summary>
        private void OnModelChanged(object sender, EventArgs args)
        {
            // Outside navigation-tree mode the layout is left as it is.
            if (isNavigationTreeMode)
            {
                // With no columns or no known image column there is nothing to move; clearing
                // CurrentImageColumn makes later model changes return here too until it is set
                // again.
                if (Columns.IsEmpty() || CurrentImageColumn == null)
                {
                    CurrentImageColumn = null;
                    return;
                }

                //we need to reorder the image at the first place so they don't take the name area and they stay at the left
                //we search the two columns we added to the structure

                if (showSelectCheckBox)
                {
                    //search the activate column
                    var activeIndex = Array.FindIndex(CurrentImageColumn.Cells, renderer => renderer is CellRendererToggle);
                    // FindIndex gives -1 when the column has no toggle renderer, for example when
                    // none was packed yet, and then nothing is removed.
                    if (activeIndex != -1)
                    {
                        var activeRenderer = CurrentImageColumn.Cells[activeIndex] as CellRendererToggle;
                        // The renderer is taken out of the column's cell area before Dispose, so
                        // the area no longer refers to a disposed renderer.
                        CurrentImageColumn.CellArea.Remove(activeRenderer);
                        activeRenderer?.Dispose();
                    }
                }

                // Searched after the checkbox is removed, so the index counts cells without it.
                // With cells [toggle, pixbuf, text], the toggle goes first, leaving [pixbuf,
                // text], and imageIndex is 0.
                var imageIndex = Array.FindIndex(CurrentImageColumn.Cells, renderer => renderer is CellRendererPixbuf);
                var imageRenderer = CurrentImageColumn.Cells[imageIndex] as CellRendererPixbuf;
                CurrentImageColumn.CellArea.Remove(imageRenderer);
                imageRenderer?.Dispose();

                // From here on the first column holds the icon; it may be the same column the
                // renderers were just removed from.
                CurrentImageColumn = Columns[0];

                //re-add the render that we just removed so it stays before the name
                var newImageRenderer = new CellRendererPixbuf();
                CurrentImageColumn.PackStart(newImageRenderer, false);
                // Binds the new renderer's "pixbuf" property to model column Image (index 0).
                CurrentImageColumn.SetAttributes(newImageRenderer, "pixbuf", ConnectionTreeViewColumnID.Image);

                // Moves the icon to the position it had in the old column, so a pixbuf found at
                // index 0 goes back to the front, ahead of the name text.
                CurrentImageColumn.Reorder(newImageRenderer, imageIndex);

                if (showSelectCheckBox)
                {

                    var selectRenderer = new CellRendererToggle { Mode = CellRendererMode.Activatable };
                    // Ticking the box runs OnToggleSelected; the handler is attached to this new
                    // renderer only, since the old one was disposed.
                    selectRenderer.Toggled += OnToggleSelected;

                    CurrentImageColumn.PackStart(selectRenderer, false);
                    // "activatable" comes from column 6 and "active" from column 7, so visibility
                    // of the tick and its state are kept per row in the model.
                    CurrentImageColumn.SetAttributes(selectRenderer, "activatable", (int)ConnectionTreeViewColumnID.SelectedVisible, "active", (int)ConnectionTreeViewColumnID.Selected);
                    // Placed at 0 after the icon was placed, so it ends up first. Continuing the
                    // example, the order becomes [toggle, pixbuf, text] again.
                    CurrentImageColumn.Reorder(selectRenderer, 0);
                }

            }
        }


        /// <summary>
        /// Runs on a GLib property-change notification and calls RefreshView(false) to redraw with
        /// the changed columns.
        /// </summary>
        private void OnGridColumnsChanged(object sender, NotifyArgs args)
        {
            RefreshView(false);
        }

        #endregion

        #region GetConnection
        /// <summary>
        /// Returns the Value of the row's tag when that tag is a StringTag; for any other tag type,
        /// or none, the as-cast yields null and so does the result.
        /// </summary>
        private string GetValueFromPath(TreePath x)
        {
            var value = GetTagFromPath(x) as StringTag;

            return value?.Value;
        }

        /// <summary>
        /// As-cast of the row's tag, so it returns null whenever that tag is not a FavoriteFolder.
        /// </summary>
        private FavoriteFolder GetFavoriteFromPath(TreePath treeListNode)
        {
            return GetTagFromPath(treeListNode) as FavoriteFolder;
        }

        /// <summary>
        /// As-cast of the row's tag, so it returns null for rows whose tag is not a Connection,
        /// such as a string-tag row or a favorite-folder row.
        /// </summary>
        private Connection GetEntryFromPath(TreePath treeListNode)
        {
            return GetTagFromPath(treeListNode) as Connection;
        }
        #endregion
    }
}
