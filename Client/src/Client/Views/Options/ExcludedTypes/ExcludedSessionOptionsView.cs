/*
 * Lets the user mark connection types of one category as available or excluded in a checkbox list,
 * with a search box that filters rows by name. Rows live in a ListStore read through a filter
 * model, driven by a visibility column, and a sort model ordered by name. excludedList holds the
 * excluded type ids and is read and replaced through ExcludedTypes. Replacing it rebuilds every
 * row so the checkboxes match. itemsChanged records, for each type id the user toggled, whether
 * its last state was available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gdk;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;

namespace Client.Views.Options.ExcludedTypes
{
    public class ExcludedSessionOptionsView : BaseView
    {
        /// <summary>
        /// A snapshot of one connection type descriptor together with a default template connection
        /// built for that type.
        /// </summary>
        private class ExclusionItem
        {
            public ExclusionItem(ConnectionTypeDescriptor descriptor, Connection connection)
            {
                ConnectionType = descriptor.ConnectionType;
                ConnectionSubType = descriptor.SubType;
                ConnectionCategory = descriptor.ConnectionCategory;
                Name = descriptor.Name;
                Connection = connection;
                TypeId = descriptor.TypeID;
            }

            public Connection Connection { get; set; }
            public ConnectionCategory ConnectionCategory { get; set; }
            public string ConnectionSubType { get; set; }
            public ConnectionType ConnectionType { get; set; }
            public string SvgName { get; set; }
            public ImagePaletteType ImagePaletteType { get; set; }
            public string Name { get; set; }
            public string TypeId { get; set; }
        }

        [Builder.Object] private readonly Image imgHeader;
        [Builder.Object] private readonly Entry txtSearch;
        [Builder.Object] private readonly TreeView tvTypeAvailability;
        [Builder.Object] private readonly ListStore storeTypeAvailability;
        [Builder.Object] private readonly TreeModelFilter filteredModel;
        [Builder.Object] private readonly TreeModelSort sortedModel;

        private readonly List<string> excludedList = new List<string>();
        private readonly List<ExclusionItem> items = new List<ExclusionItem>();
        /// <summary>
        /// Column indexes into the ListStore. Column 1, the icon pixbuf, is filled by position in
        /// AppendValues and has no constant.
        /// </summary>
        private const int MODEL_AVAILABLE_COLUMN_ID = 0;
        private const int MODEL_NAME_COLUMN_ID = 2;
        private const int MODEL_ITEM_COLUMN_ID = 3;
        private const int MODEL_VISIBLE_COLUMN_ID = 4;
        private readonly ConnectionCategory currentConnectionCategory;
        /// <summary>
        /// Maps type id to true when the type was last made available and false when it was last
        /// excluded. Repeated toggles overwrite the entry.
        /// </summary>
        private Dictionary<string, bool> itemsChanged = new Dictionary<string, bool>();

        public ExcludedSessionOptionsView(ConnectionEngine engine, ConnectionCategory category)
            : this(engine, category, BuilderHelper.CreateBuilder())
        {
        }

        private ExcludedSessionOptionsView(ConnectionEngine engine, ConnectionCategory category, Builder builder)
            : base(engine, builder.GetRawOwnedObject(nameof(ExcludedSessionOptionsView)))
        {
            builder.Autoconnect(this);
            this.Translate();

            currentConnectionCategory = category;

            // Rows whose visibility column is false are hidden, and the remaining rows are shown
            // sorted by name ascending.
            filteredModel.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            // FillLists builds the full item list first. LoadList then rebuilds the store from a
            // copy, because it clears the field it reads from.
            FillLists(items);
            LoadList(items.ToArray());
            SelectFirstItem();
        }

        public string[] ExcludedTypes
        {
            // Returns a copy, so callers cannot change the exclusions directly.
            get => excludedList.ToArray();
            set
            {
                excludedList.Clear();
                // Null or empty input clears the exclusions and rebuilds the rows before
                // returning.
                if (ArrayUtils.IsNullOrEmpty(value))
                {
                    LoadList(items.ToArray());
                    return;
                }

                // Rows are rebuilt after the new ids are added so each checkbox reflects the new
                // exclusions.
                excludedList.AddRange(value);
                LoadList(items.ToArray());
            }
        }

        public Dictionary<string, bool> ItemsChanged
        {
            get => itemsChanged;
        }

        /// <summary>
        /// The availability checkbox is the inverse of exclusion. The visible flag starts true, so
        /// an existing search text is only reapplied the next time it changes.
        /// </summary>
        private void AddToList(ExclusionItem item)
        {
            items.Add(item);
            storeTypeAvailability.AppendValues(!IsExcluded(item),
                ImageResources.GetSvgSmallImage(item.SvgName, item.ImagePaletteType).ToPixbuf(),
                item.Name,
                item,
                true);
        }

        /// <summary>
        /// The parameter shadows the field. Callers pass items.ToArray() because this.items is
        /// cleared before filtering; passing the field itself would leave nothing to add.
        /// </summary>
        private void LoadList(ExclusionItem[] items)
        {
            if (this.items == null)
                return;

            storeTypeAvailability.Clear();
            this.items.Clear();

            if (items != null)
            {
                // Only items of exactly the current category are kept. A view built for the All
                // category therefore shows no rows.
                items.Where(item => item.ConnectionCategory == currentConnectionCategory && item.ConnectionCategory != ConnectionCategory.All).ForEach(AddToList);
            }
        }

        /// <summary>
        /// Every descriptor that is not a system type and whose TypeID is not "VPN" gets an item,
        /// with a default template connection created through Engine.
        /// </summary>
        private void FillLists(List<ExclusionItem> source)
        {
            foreach (ConnectionTypeDescriptor descriptor in ConnectionTypeManager.Descriptors)
            {
                if (!descriptor.IsSystem && descriptor.TypeID != "VPN")
                {
                    var exclusion = new ExclusionItem(descriptor, TemplateManager.CreateDefaultTypeTemplate(descriptor.ConnectionType, descriptor.SubType, false, string.Empty, Engine))
                        {SvgName = descriptor.SvgName, ImagePaletteType = descriptor.ImagePaletteType};
                    source.Add(exclusion);
                }
            }
        }

        /// <summary>
        /// A null item counts as not excluded. Matching uses TypeId, not the display name.
        /// </summary>
        private bool IsExcluded(ExclusionItem item) => item != null && excludedList.Contains(item.TypeId);

        /// <summary>
        /// Selects the first row of the sorted model, which is the alphabetically first visible
        /// name.
        /// </summary>
        private void SelectFirstItem()
        {
            if (sortedModel.GetIterFirst(out var iter))
            {
                tvTypeAvailability.Selection.SelectIter(iter);
            }
        }

        /// <summary>
        /// Matching is a case-insensitive substring test done by upper-casing both sides, so "NET"
        /// shows "Telnet". An empty search makes every row visible. Returning false keeps Foreach
        /// walking all rows.
        /// </summary>
        private void FilterItems()
        {
            storeTypeAvailability.Foreach((model, path, iter) =>
            {
                if (string.IsNullOrEmpty(txtSearch.Text))
                {
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, true);
                }
                else
                {
                    bool visible = ((ExclusionItem) model.GetValue(iter, MODEL_ITEM_COLUMN_ID)).Name.ToUpper().Contains(txtSearch.Text.ToUpper());
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, visible);
                }

                return false;
            });
        }

        //Event
        private void OnFilterTextChanged(object sender, EventArgs args)
        {
            FilterItems();
        }

        /// <summary>
        /// The toggled path is resolved through the sorted model, so it finds the clicked item even
        /// when sorting or filtering reorders rows.
        /// </summary>
        private void OnToggleAvailable(object sender, ToggledArgs args)
        {
            var item = GetAssignmentFromTreeView(args.Path);
            ModifyColumnCheckboxValue(MODEL_AVAILABLE_COLUMN_ID, item);
        }

        /// <summary>
        /// The store row is found by reference equality with the item and its checkbox flipped.
        /// Exclusion is then decided from excludedList: an excluded id is removed and recorded as
        /// true, otherwise it is added and recorded as false.
        /// </summary>
        private void ModifyColumnCheckboxValue(int columnId, ExclusionItem item)
        {
            if (storeTypeAvailability.GetIterFirst(out var iter))
            {
                do
                {
                    if ((ExclusionItem) storeTypeAvailability.GetValue(iter, MODEL_ITEM_COLUMN_ID) == item)
                    {
                        bool itemValue = (bool) storeTypeAvailability.GetValue(iter, columnId);
                        storeTypeAvailability.SetValue(iter, columnId, !itemValue);
                        break;
                    }
                } while (storeTypeAvailability.IterNext(ref iter));
            }

            if (columnId == MODEL_AVAILABLE_COLUMN_ID)
            {
                if (IsExcluded(item))
                {
                    excludedList.Remove(item.TypeId);
                    if (itemsChanged.ContainsKey(item.TypeId))
                    {
                        itemsChanged[item.TypeId] = true;
                    }
                    else
                    {
                        itemsChanged.Add(item.TypeId, true);
                    }
                }
                else
                {
                    excludedList.Add(item.TypeId);
                    if (itemsChanged.ContainsKey(item.TypeId))
                    {
                        itemsChanged[item.TypeId] = false;
                    }
                    else
                    {
                        itemsChanged.Add(item.TypeId, false);
                    }
                }
            }
        }

        /// <summary>
        /// Compares each top-level row's path string, such as "3", with the given path and returns
        /// the item stored in that row. Returns null when no row matches.
        /// </summary>
        private ExclusionItem GetAssignmentFromTreeView(string path)
        {
            if (sortedModel.GetIterFirst(out var iter))
            {
                do
                {
                    if (sortedModel.GetPath(iter).ToString() == path)
                    {
                        return (ExclusionItem) sortedModel.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    }
                } while (sortedModel.IterNext(ref iter));
            }

            return null;
        }
    }
}
