/*
 * Lets the user choose which connection types of one item kind are excluded, using a searchable
 * checkbox list. The constructor builds one ExclusionItem per supported, non-system descriptor and
 * loads them into a list store. Each row holds availability, icon, name, the item itself and a
 * visibility flag. The view reads that store through a filter that hides rows by the visibility
 * column and a sort by name. Setting ExcludedTypes rebuilds the rows so their checkboxes match the
 * list, each toggle updates the list at once, and Ok reconciles the list with every checkbox
 * before responding.
 */
using System.Collections.Generic;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Preferences;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Trackers;
using Daldevel.Utils;

namespace Client.Windows.Options.ExcludedTypes
{
    public class ExcludedTypeOptionsWindow : BaseModalDialog
    {
        #region Constants

        /// <summary>
        /// Store column indices; column 1 holds the row icon and has no constant.
        /// </summary>
        private const int MODEL_AVAILABLE_COLUMN_ID = 0;

        private const int MODEL_NAME_COLUMN_ID = 2;

        private const int MODEL_ITEM_COLUMN_ID = 3;

        private const int MODEL_VISIBLE_COLUMN_ID = 4;

        #endregion

        #region Fields

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.Image imgHeader;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.Entry txtSearch;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeView tvTypeAvailability;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.ListStore storeTypeAvailability;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeModelFilter filteredModel;

        [Gtk.Builder.ObjectAttribute] private readonly Gtk.TreeModelSort sortedModel;

        private readonly List<string> excludedList = new List<string>();

        /// <summary>
        /// The ExclusionItem list that LoadList rebuilds and reuses as the source whenever the rows
        /// are reloaded.
        /// </summary>
        private readonly List<ExclusionItem> items = new List<ExclusionItem>();

        private readonly IConnectionTypeDescriptor[] descriptors;

        private readonly ItemTypeEnum itemType;

        #endregion

        #region Constructors

        public ExcludedTypeOptionsWindow(IConnectionTypeDescriptor[] descriptors, ItemTypeEnum itemType) : this(descriptors, itemType, BuilderHelper.CreateBuilder())
        {
        }

        private ExcludedTypeOptionsWindow(IConnectionTypeDescriptor[] descriptors, ItemTypeEnum itemType, Gtk.Builder builder) : base(builder.GetRawOwnedObject("ExcludedTypeOptionsWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.descriptors = descriptors;
            this.itemType = itemType;

            // Item types without a case keep whatever header image the UI definition sets.
            switch (this.itemType)
            {
                case ItemTypeEnum.Contact:
                    imgHeader.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Contact, ImagePaletteType.Product);
                    break;
                case ItemTypeEnum.Credential:
                    imgHeader.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Credentials, ImagePaletteType.Product);
                    break;
                case ItemTypeEnum.Document:
                    imgHeader.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Document, ImagePaletteType.Product);
                    break;
                case ItemTypeEnum.Folder:
                    imgHeader.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Group, ImagePaletteType.Product);
                    break;
                case ItemTypeEnum.Macro:
                    imgHeader.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.DataEntry, ImagePaletteType.Product);
                    break;
                case ItemTypeEnum.Tool:
                    imgHeader.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.SessionTool, ImagePaletteType.Product);
                    break;
                case ItemTypeEnum.VPN:
                    imgHeader.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.VPN, ImagePaletteType.Product);
                    break;
                case ItemTypeEnum.Scripts:
                    imgHeader.Pixbuf = (Gdk.Pixbuf)ImageResources.GetSvgLargeImage(SvgNames.Synchronize, ImagePaletteType.Product);
                    break;
            }

            // The filter hides rows whose column 4 is false; FilterItems writes that column.
            filteredModel.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, Gtk.SortType.Ascending);

            // FillLists fills items, then LoadList reloads the store from a snapshot of it; every
            // row starts available because excludedList is still empty here.
            FillLists(items);
            LoadList(items.ToArray());
            SelectFirstItem();
        }

        #endregion

        #region Properties

        public string[] ExcludedTypes
        {
            get => excludedList.ToArray();
            set
            {
                excludedList.Clear();

                // Either way the rows are rebuilt from the current items so each checkbox shows
                // !IsExcluded; a null or empty value just leaves nothing excluded.
                if (value.IsNullOrEmpty())
                {
                    LoadList(items.ToArray());
                    return;
                }

                excludedList.AddRange(value);
                LoadList(items.ToArray());
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends a row in column order: available (the inverse of excluded), small icon, name,
        /// the item, and visible set to true.
        /// </summary>
        private void AddToList(ExclusionItem item)
        {
            items.Add(item);

            storeTypeAvailability.AppendValues(
                !IsExcluded(item),
                ImageResources.GetSvgSmallImage(item.SvgName, item.ImagePaletteType).ToPixbuf(),
                item.Name,
                item,
                true);
        }

        /// <summary>
        /// Takes an array rather than reading the field because it clears this.items before
        /// re-adding. Callers pass items.ToArray() so the snapshot survives the clear, and
        /// AddToList rebuilds the list from it in the same order.
        /// </summary>
        private void LoadList(ExclusionItem[] items)
        {
            if (this.items == null)
            {
                return;
            }

            storeTypeAvailability.Clear();
            this.items.Clear();

            items?.ForEach(AddToList);
        }

        private void FillLists(List<ExclusionItem> source)
        {
            foreach (IConnectionTypeDescriptor descriptor in descriptors)
            {
                // System and unsupported descriptors never get a row.
                if (descriptor.IsSystem || !descriptor.IsSupported)
                {
                    continue;
                }

                // Each item keeps a default template connection created for its type from the
                // dialog's engine.
                ExclusionItem item = new ExclusionItem(descriptor, TemplateManager.CreateDefaultTypeTemplate(Engine, descriptor.TypeID))
                {
                    SvgName = descriptor.SvgName,
                    ImagePaletteType = descriptor.ImagePaletteType
                };

                source.Add(item);
            }
        }

        private bool IsExcluded(ExclusionItem item)
        {
            if (item == null)
            {
                return false;
            }

            // Matching here is by type ID and is case-sensitive.
            return excludedList.Contains(item.TypeId);
        }

        private void SelectFirstItem()
        {
            // Works on the sorted model, so the first row selected is the first by name; an empty
            // store selects nothing.
            if (sortedModel.GetIterFirst(out Gtk.TreeIter iter))
            {
                tvTypeAvailability.Selection.SelectIter(iter);
            }
        }

        private void SaveExclusions()
        {
            // Returning false from the callback keeps the iteration going over every row; rows
            // whose item column holds no ExclusionItem are skipped.
            storeTypeAvailability.Foreach(
                (model, path, iter) =>
                {
                    object value = model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

                    if (value is not ExclusionItem exclusion)
                    {
                        return false;
                    }

                    bool isEnabled = (bool)model.GetValue(iter, MODEL_AVAILABLE_COLUMN_ID);

                    // A checked row removes every entry for its type regardless of case, and an
                    // unchecked row adds the type once. For example, the list ["X"] with X checked
                    // and Y unchecked ends as ["Y"].
                    if (isEnabled)
                    {
                        excludedList.RemoveAll(x => string.Equals(x, exclusion.TypeId, System.StringComparison.OrdinalIgnoreCase));
                        return false;
                    }
                    
                    if (!excludedList.Contains(exclusion.TypeId))
                    {
                        excludedList.Add(exclusion.TypeId);
                    }
                    
                    return false;
                });
        }

        private void FilterItems()
        {
            storeTypeAvailability.Foreach((model, path, iter) =>
            {
                // An empty search makes every row visible; otherwise the match is a
                // case-insensitive substring test on the name, so "ssh" shows a row named "SSH
                // Shell".
                if (string.IsNullOrEmpty(txtSearch.Text))
                {
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, true);
                }
                else
                {
                    bool visible = ((ExclusionItem)model.GetValue(iter, MODEL_ITEM_COLUMN_ID)).Name.ToUpper().Contains(txtSearch.Text.ToUpper());
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, visible);
                }

                return false;
            });
        }

        private void ModifyColumnCheckboxValue(int columnId, ExclusionItem item)
        {
            // Scans the store in insertion order and flips the given column on the first row
            // holding the same item instance, compared by reference.
            if (storeTypeAvailability.GetIterFirst(out Gtk.TreeIter iter))
            {
                do
                {
                    if ((ExclusionItem)storeTypeAvailability.GetValue(iter, MODEL_ITEM_COLUMN_ID) == item)
                    {
                        bool val = (bool)storeTypeAvailability.GetValue(iter, columnId);
                        storeTypeAvailability.SetValue(iter, columnId, !val);
                        break;
                    }
                }
                while (storeTypeAvailability.IterNext(ref iter));
            }

            // For the availability column, the excluded list is toggled to match the checkbox: an
            // excluded type is removed and an included one is added, keeping the two in step
            // before Ok.
            if (columnId == MODEL_AVAILABLE_COLUMN_ID)
            {
                if (IsExcluded(item))
                {
                    excludedList.Remove(item.TypeId);
                    return;
                }

                excludedList.Add(item.TypeId);
            }
        }

        /// <summary>
        /// The toggled path is matched against the rows of the sorted model rather than the store
        /// by comparing path strings; for example, path "2" is the third row there. Returns null if
        /// no row matches.
        /// </summary>
        private ExclusionItem GetAssignmentFromTreeView(string path)
        {
            if (sortedModel.GetIterFirst(out Gtk.TreeIter iter))
            {
                do
                {
                    if (sortedModel.GetPath(iter).ToString() == path)
                    {
                        return (ExclusionItem)sortedModel.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    }
                }
                while (sortedModel.IterNext(ref iter));
            }

            return null;
        }

        #endregion

        #region Event Handling

        private void OnFilterTextChanged(object sender, System.EventArgs args)
        {
            FilterItems();
        }

        /// <summary>
        /// The cell toggle reports a path string, which is mapped back to its item before that
        /// item's checkbox and exclusion state are flipped.
        /// </summary>
        private void OnToggleAvailable(object sender, Gtk.ToggledArgs args)
        {
            ExclusionItem item = GetAssignmentFromTreeView(args.Path);
            ModifyColumnCheckboxValue(MODEL_AVAILABLE_COLUMN_ID, item);
        }

        private void OnOk(object sender, System.EventArgs args)
        {
            // Reconciling before Respond means a caller reading ExcludedTypes after Ok gets the
            // final list.
            SaveExclusions();
            Respond(Gtk.ResponseType.Ok);
            Hide();
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Row payload pairing a descriptor's name and type ID with a default connection and the
        /// icon settings used for its row.
        /// </summary>
        private class ExclusionItem
        {
            public ExclusionItem(IConnectionTypeDescriptor descriptor, Connection connection)
            {
                Name = descriptor.Name;
                Connection = connection;
                TypeId = descriptor.TypeID;
            }

            public Connection Connection { get; set; }

            public ImagePaletteType ImagePaletteType { get; set; }

            public string Name { get; set; }

            public string SvgName { get; set; }

            public string TypeId { get; private set; }
        }

        #endregion
    }
}
