/*
 * Shows candidate import items in a checkable list so the user can edit, select and confirm which
 * ones to import. LoadItems fills storeImports with one row per valid connection, keeping the item
 * itself in a hidden column. The selection handlers change only the checkbox column, and
 * SelectedImportItems reads the checked items back. OnOk checks the selected IDs unless ID
 * changing is turned on, and closes the dialog only if that check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Utils;
using Gtk;
using RemoteDesktopManager;
using AddOn = RemoteDesktopManager.AddOn;

namespace Client.Windows.Import
{
    public class ImportItemsWindow : BaseModalDialog
    {
        // Column indices of the model only
        // Ordered for model creation convenience
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_ENTRYTYPE = 1;
        private const int MODEL_COLUMN_HOST = 2;
        private const int MODEL_COLUMN_FOLDER = 3;
        private const int MODEL_COLUMN_EXISTINGSESSIONS = 4;
        private const int MODEL_COLUMN_SOURCE = 5;
        private const int MODEL_COLUMN_SELECTED = 6;
        /// <summary>
        /// Holds the ImportItem itself; SelectedImportItems and OnEdit read it back from this
        /// column.
        /// </summary>
        private const int MODEL_COLUMN_IMPORTITEM = 7;

        // Column indices are based on the order in the UI file.
        private const int TREE_COLUMN_SELECTED = 0;
        private const int TREE_COLUMN_NAME = 1;
        private const int TREE_COLUMN_ENTRYTYPE = 2;
        private const int TREE_COLUMN_HOST = 3;
        private const int TREE_COLUMN_FOLDER = 4;
        private const int TREE_COLUMN_EXISTINGSESSIONS = 5;
        private const int TREE_COLUMN_SOURCE = 6;

        /// <summary>
        /// These fields are assigned by builder.Autoconnect in the private constructor.
        /// </summary>
        [Builder.Object] private readonly TreeView treeImports;
        [Builder.Object] private readonly ListStore storeImports;
        [Builder.Object] private readonly Button butSelectAll;
        [Builder.Object] private readonly CheckButton chkChangeID;

        public ImportItemsWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ImportItemsWindow(Builder builder) : base(builder.GetRawOwnedObject("ImportItemsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        /// <summary>
        /// Walks every row; returning false from the callback keeps Foreach going. Column 7 is
        /// MODEL_COLUMN_IMPORTITEM.
        /// </summary>
        public AddOn.ImportItem[] SelectedImportItems
        {
            get
            {
                List<AddOn.ImportItem> items = new List<AddOn.ImportItem>();
                storeImports.Foreach((model, path, iter) =>
                {
                    if ((bool)model.GetValue(iter, MODEL_COLUMN_SELECTED))
                    {
                        items.Add((AddOn.ImportItem)model.GetValue(iter, 7));
                    }

                    return false;
                });
                return items.ToArray();
            }
        }

        public bool ChangeID => chkChangeID.Active;

        public void LoadItems(AddOn.ImportItem[] items)
        {
            // Sorts the caller's array in place, by group and then by name, with ordinal
            // comparison. Items whose Tag is not a Connection of a valid type get no row, so they
            // can never be selected. Each row added starts checked.
            Array.Sort(items, (item1, item2) => item1.Group == item2.Group ? string.CompareOrdinal(item1.Name, item2.Name) : string.CompareOrdinal(item1.Group, item2.Group));
            foreach (AddOn.ImportItem item in items)
            {
                if (item.Tag is Connection connection && ApplicationManager.Descriptor.IsValidConnectionType(connection.ConnectionType))
                {
                    item.ExistList = ImportExportService.ExistList(connection.Host, connection.Host);
                    storeImports.AppendValues(item.Name, connection.ConnectionTypeName, item.Host, connection.Group, item.ExistList, connection.ImportSource, true, item);
                }
            }
        }

        /// <summary>
        /// Opens the connection editor for the highlighted row. Only after an edit that is reported
        /// does it copy the new values into the item and the row, keeping the row's checkbox state.
        /// For Web connections the Host column shows the URL.
        /// </summary>
        private void OnEdit(object sender, EventArgs args)
        {
            if (!treeImports.Selection.GetSelected(out var model, out var iter))
                return;

            var importItem = model.GetValue(iter, MODEL_COLUMN_IMPORTITEM) as AddOn.ImportItem;
            if (importItem == null)
                return;

            if (!(importItem.Tag is Connection connection))
                return;

            ConnectionEditorParameters parameters = new ConnectionEditorParameters()
            {
                Connection = connection
            };

            var result = UIService.ShowConnectionEditor(parameters) as ConnectionEditorResult;

            if (result == null)
                return;

            if (!result.Edited)
                return;

            importItem.Group = connection.Group;
            importItem.Name = connection.Name;
            importItem.Host = connection.ConnectionType == ConnectionType.Web ? connection.DataEntry.Url : connection.Host;
            importItem.ExistList = ImportExportService.ExistList(connection.Host, connection.Host);
            importItem.Tag = connection;

            storeImports.SetValues(iter, importItem.Name, connection.ConnectionTypeName, importItem.Host,
                connection.Group, importItem.ExistList, connection.ImportSource, (bool)model.GetValue(iter, MODEL_COLUMN_SELECTED), importItem);
        }

        /// <summary>
        /// Shared handler: it checks every row only when the sender is butSelectAll, and any other
        /// sender clears every checkbox.
        /// </summary>
        private void OnSelectAll(object sender, EventArgs args)
        {
            storeImports.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_SELECTED, sender == butSelectAll);
                return false;
            });
        }

        /// <summary>
        /// Checks a row only when its existing sessions text is blank, meaning no match was found
        /// for its host.
        /// </summary>
        private void OnSelectNew(object sender, EventArgs args)
        {
            storeImports.Foreach((model, path, iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_SELECTED,
                               string.IsNullOrWhiteSpace((string)model.GetValue(iter, MODEL_COLUMN_EXISTINGSESSIONS)));
                return false;
            });
        }

        /// <summary>
        /// args.Path is the path string from the toggled checkbox renderer; a path with no matching
        /// row is ignored.
        /// </summary>
        private void OnSelectItem(object sender, ToggledArgs args)
        {
            if (!storeImports.GetIterFromString(out TreeIter iter, args.Path))
            {
                return;
            }
            storeImports.SetValue(iter, MODEL_COLUMN_SELECTED, !(bool) storeImports.GetValue(iter, MODEL_COLUMN_SELECTED));
        }

        /// <summary>
        /// Unless ID changing is on, the IDs of the selected connections are checked first. On
        /// failure a message is shown and the dialog stays open.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            ConnectionEngine engine = EngineCurrencyManager.CurrentUIEngine;
            if (!chkChangeID.Active)
            {
                if (!engine.DataSource.PreValidateImportedIDsForMoveVaultViolations(engine, SelectedImportItems.Select(i => i.Tag as Connection).Where(c => c != null).Select(c => c.ID).ToList(), engine.Context.IsAdministrator))
                {
                    UIService.ShowMessage(MsgResources.WeAreUnableToImportTheseEntriesDueToTheIDsAlreadyExistingPleaseCheckChangeIDsToContinue);
                    return;
                }
            }
            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
