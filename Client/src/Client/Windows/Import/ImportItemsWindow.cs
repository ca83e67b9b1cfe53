/*
 * Shows candidate import items in a checklist where the user can edit entries and choose which to
 * keep. LoadItems sorts the items and adds one row per item whose tag is a connection of a valid
 * type. The row's last column holds the item itself, which SelectedImportItems and OnEdit read
 * back. A boolean column tracks the checks, and the row, select-all and select-new handlers update
 * it. OnOk checks ID conflicts unless ChangeID is set, then responds Ok.
 */
#nullable disable

using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using RemoteDesktopManager.AddOn;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Client.Windows.Import
{
    public class ImportItemsWindow : BaseModalDialog
    {
        #region Model Columns types

        /// <summary>
        /// These are store column indices. They must match the value order passed to AppendValues
        /// in LoadItems and SetValues in OnEdit.
        /// </summary>
        private const int MODEL_COLUMN_NAME = 0;
        private const int MODEL_COLUMN_ENTRYTYPE = 1;
        private const int MODEL_COLUMN_HOST = 2;
        private const int MODEL_COLUMN_FOLDER = 3;
        private const int MODEL_COLUMN_EXISTINGSESSIONS = 4;
        private const int MODEL_COLUMN_SOURCE = 5;
        private const int MODEL_COLUMN_SELECTED = 6;
        private const int MODEL_COLUMN_IMPORTITEM = 7;

        #endregion Model Columns types

        #region Tree Columns types

        /// <summary>
        /// These are tree view column positions. They differ from the store layout: the checkbox is
        /// first here but stored at index 6.
        /// </summary>
        private const int TREE_COLUMN_SELECTED = 0;
        private const int TREE_COLUMN_NAME = 1;
        private const int TREE_COLUMN_ENTRYTYPE = 2;
        private const int TREE_COLUMN_HOST = 3;
        private const int TREE_COLUMN_FOLDER = 4;
        private const int TREE_COLUMN_EXISTINGSESSIONS = 5;
        private const int TREE_COLUMN_SOURCE = 6;

        #endregion Tree Columns types

        [Builder.Object] private readonly TreeView treeImports;
        [Builder.Object] private readonly ListStore storeImports;
        [Builder.Object] private readonly Button butSelectAll;
        [Builder.Object] private readonly CheckButton chkChangeID;

        public ImportItemsWindow(ConnectionEngine engine) : this(engine, BuilderHelper.CreateBuilder())
        {
        }

        private ImportItemsWindow(ConnectionEngine engine, Builder builder) : base(engine, builder.GetRawOwnedObject("ImportItemsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        /// <summary>
        /// Walks every row, returning false so Foreach keeps going. Checked items are returned in
        /// store order.
        /// </summary>
        public ImportItem[] SelectedImportItems
        {
            get
            {
                List<ImportItem> importItems = new List<ImportItem>();

                storeImports.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
                {
                    if ((bool) model.GetValue(iter, MODEL_COLUMN_SELECTED))
                    {
                        importItems.Add((ImportItem) model.GetValue(iter, MODEL_COLUMN_IMPORTITEM));
                    }

                    return false;
                });

                return importItems.ToArray();
            }
        }

        public bool ChangeID => chkChangeID.Active;

        /// <summary>
        /// Sorts the caller's array in place, by group and then by name, ordinally. For example,
        /// group "A" name "z" comes before group "B" name "a". Items that are not connections of a
        /// valid type get no row and can never be selected. All added rows start checked.
        /// </summary>
        public void LoadItems(ImportItem[] items)
        {
            Array.Sort(items, (item1, item2) => item1.Group == item2.Group ? string.CompareOrdinal(item1.Name, item2.Name) : string.CompareOrdinal(item1.Group, item2.Group));

            foreach (var item in items)
            {
                if (item.Tag is Connection conn && ApplicationManager.Descriptor.IsValidConnectionType(conn.ConnectionType))
                {
                    // The existing list is stored on the item and shown in its column. OnSelectNew
                    // treats a blank value as a new entry.
                    item.ExistList = ImportExportService.ExistList(conn.Host, conn.Host);

                    storeImports.AppendValues(
                        item.Name,
                        conn.ConnectionTypeName,
                        item.Host,
                        conn.Group,
                        item.ExistList,
                        conn.ImportSource,
                        true,
                        item
                    );
                }
            }
        }

        /// <summary>
        /// Acts only on the highlighted row, and only when it holds a connection item. After an
        /// edit, the values are read back from the same connection object passed to the editor. The
        /// row is rewritten with its checked state kept.
        /// </summary>
        private void OnEdit(object sender, EventArgs args)
        {
            if (!treeImports.Selection.GetSelected(out var model, out var iter))
            {
                return;
            }
            if (!(model.GetValue(iter, MODEL_COLUMN_IMPORTITEM) is ImportItem item))
            {
                return;
            }
            if (!(item.Tag is Connection connection))
            {
                return;
            }

            ConnectionEditorParameters parameters = new ConnectionEditorParameters()
            {
                Connection = connection
            };

            ConnectionEditorResult results = Kernel.UIService.ShowConnectionEditor(Engine, parameters) as ConnectionEditorResult;
            if (results == null)
            {
                return;
            }
            if (!results.Edited)
            {
                return;
            }

            item.Group = connection.Group;
            item.Name = connection.Name;
            // Web data entries show their URL as the host. The existence check below still uses
            // connection.Host.
            item.Host = connection.ConnectionType == ConnectionType.DataEntry && connection.DataEntry.HasConnectionType(DataEntryConnectionType.Web)
                ? connection.DataEntry.Url
                : connection.Host;
            item.ExistList = ImportExportService.ExistList(connection.Host, connection.Host);
            item.Tag = connection;

            storeImports.SetValues(iter,
                item.Name,
                connection.ConnectionTypeName,
                item.Host,
                connection.Group,
                item.ExistList,
                connection.ImportSource,
                (bool)model.GetValue(iter, MODEL_COLUMN_SELECTED),
                item
            );
        }

        /// <summary>
        /// Shared handler: when the sender is butSelectAll every row is checked, and any other
        /// sender clears every check.
        /// </summary>
        private void OnSelectAll(object sender, EventArgs args)
        {
            storeImports.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_SELECTED, sender == butSelectAll);

                return false;
            });
        }

        /// <summary>
        /// Checks rows whose existing-sessions column is blank and unchecks all others.
        /// </summary>
        private void OnSelectNew(object sender, EventArgs args)
        {
            storeImports.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
            {
                model.SetValue(iter, MODEL_COLUMN_SELECTED, string.IsNullOrWhiteSpace((string) model.GetValue(iter, MODEL_COLUMN_EXISTINGSESSIONS)));

                return false;
            });
        }

        /// <summary>
        /// args.Path is the toggled row's path string; an unresolvable path is ignored.
        /// </summary>
        private void OnSelectItem(object sender, ToggledArgs args)
        {
            if (!storeImports.GetIterFromString(out var iter, args.Path))
            {
                return;
            }

            storeImports.SetValue(iter, MODEL_COLUMN_SELECTED, !(bool)storeImports.GetValue(iter, MODEL_COLUMN_SELECTED));
        }

        /// <summary>
        /// When IDs are kept, the selected connections' IDs are validated first. A failure shows a
        /// message and leaves the dialog open; with ChangeID checked the validation is skipped.
        /// </summary>
        private void OnOk(object sender, EventArgs args)
        {
            if (!chkChangeID.Active)
            {
                if (!Engine.DataSource.PreValidateImportedIDsForMoveVaultViolations(Engine, SelectedImportItems.Select(i => i.Tag).OfType<Connection>().Select(c => c.ID).ToList(), Engine.Context.IsAdministrator))
                {
                    Kernel.UIService.ShowMessage(MsgResources.WeAreUnableToImportTheseEntriesDueToTheIDsAlreadyExistingPleaseCheckChangeIDsToContinue);
                    return;
                }
            }

            Respond(ResponseType.Ok);
            Hide();
        }
    }
}
