/*
 * Lists the connection types of one category with a check box each, where checked means included
 * and unchecked means excluded. FillLists builds one item per non-system descriptor plus one per
 * sub-template, and LoadList keeps only the items of the view's category and writes them as rows
 * into a list store. The tree view shows that store through a filter model (search) and then a
 * sort model (name). Setting ExcludedTypes replaces the exclusion list and rebuilds the rows.
 * Toggling a box flips the row, updates the exclusion list and records the new state per type id
 * in ItemsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gtk;
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Options.ExcludedTypes
{
    public class ExcludedSessionOptionsView : Box
    {

        #region Model rows
        /// <summary>
        /// Store columns: 0 is the included flag, 1 the icon, 2 the name, 3 the ExclusionItem
        /// itself and 4 the search visibility flag. AddToList must append values in this order.
        /// </summary>
        private const int MODEL_AVAILABLE_COLUMN_ID = 0;
        private const int MODEL_NAME_COLUMN_ID = 2;
        private const int MODEL_ITEM_COLUMN_ID = 3;
        private const int MODEL_VISIBLE_COLUMN_ID = 4;

        /// <summary>
        /// Row data for one connection type or sub-template. Sub-template items keep the
        /// descriptor's type and category but get their own TypeId and Name.
        /// </summary>
        private class ExclusionItem
        {
            public ExclusionItem(ConnectionTypeDescriptor descriptor, Connection connection)
            {
                this.ConnectionType = descriptor.ConnectionType;
                this.ConnectionSubType = descriptor.SubType;
                this.ConnectionCategory = descriptor.ConnectionCategory;
                this.Name = descriptor.Name;
                this.Connection = connection;
                // TypeId is the key used in both the exclusion list and ItemsChanged.
                this.TypeId = descriptor.TypeID;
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
        #endregion
        
        #region Widgets
        
        [UI] private readonly Image imgHeader;
        [UI] private readonly Entry txtSearch;
        [UI] private readonly TreeView tvTypeAvailability;
        [UI] private readonly ListStore storeTypeAvailability;
        [UI] private readonly TreeModelFilter filteredModel;
        [UI] private readonly TreeModelSort sortedModel;
        
        #endregion

        private readonly ConnectionCategory currentConnectionCategory;
        /// <summary>
        /// Holds excluded type ids; a type is included exactly when its id is absent.
        /// </summary>
        private readonly List<string> excludedList = new List<string>();
        /// <summary>
        /// Rows currently in the store. After construction it holds only items of this view's
        /// category.
        /// </summary>
        private readonly List<ExclusionItem> items = new List<ExclusionItem>();
        /// <summary>
        /// Maps type id to its last toggle: true means it became included, false means excluded.
        /// Later toggles overwrite earlier ones.
        /// </summary>
        private Dictionary<string, bool> itemsChanged = new Dictionary<string, bool>();
        public ExcludedSessionOptionsView(ConnectionCategory category)
            : this(category, BuilderHelper.CreateBuilder())
        {
        }
        
        #region Constructors
        private ExcludedSessionOptionsView(ConnectionCategory category, Builder builder) : base(builder.GetRawOwnedObject("ExcludedSessionOptionsView"))
        {
            builder.Autoconnect(this);
            
            BuilderHelper.Translate(this);

            this.currentConnectionCategory = category;

            // The filter hides rows whose column 4 is false, and the sort orders the rest by name,
            // ascending.
            filteredModel.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            // LoadList clears this.items before re-adding, so it is handed an array copy. Without
            // the copy, the source would be emptied before anything was added back.
            FillLists(items);
            LoadList(this.items.ToArray());
            SelectFirstItem();
        }

        #endregion
        
        #region Public Properties

        public string[] ExcludedTypes
        {
            // Returns a copy, so callers cannot change the list the view uses.
            get => this.excludedList.ToArray();
            set
            {
                this.excludedList.Clear();
                // A null or empty value leaves every type included.
                if(!value.IsNullOrEmpty()) this.excludedList.AddRange(value);
                // Rebuilds every row so the check boxes match the new list. The copy is needed for
                // the same reason as in the constructor.
                LoadList(this.items.ToArray());
            }
        }

        public Dictionary<string, bool> ItemsChanged
        {
            // The live dictionary is returned, so later toggles show up in it.
            get { return itemsChanged; }
        }

        #endregion
        
        #region Private Methods
        
        /// <summary>
        /// New rows are included unless their id is excluded, and they start visible whatever the
        /// current search text is.
        /// </summary>
        private void AddToList(ExclusionItem item)
        {
            this.items.Add(item);
            this.storeTypeAvailability.AppendValues(
                !this.IsExcluded(item),
                ImageResources.GetSvgSmallImage(item.SvgName, item.ImagePaletteType).ToPixbuf(),
                item.Name,
                item,
                true);
        }

        /// <summary>
        /// The parameter shadows the field. Rows come only from the array, while the field is
        /// emptied and refilled through AddToList.
        /// </summary>
        private void LoadList(ExclusionItem[] items)
        {
            if (this.items == null)
            {
                return;
            }

            this.storeTypeAvailability.Clear();
            this.items.Clear();
            if (items != null)
            {
                // Tool items are never listed, so a view built for the Tool category stays empty.
                items.Where(item => item.ConnectionCategory == currentConnectionCategory 
                                    && item.ConnectionCategory != ConnectionCategory.Tool)
                    .ForEach(AddToList);
            }
        }
        
        /// <summary>
        /// Skips system descriptors and the VPN type. A sub-template's id is the type id with the
        /// sub-template id appended, e.g. type "A" with sub-template "B" gives "AB", so parent and
        /// child can be excluded separately.
        /// </summary>
        private void FillLists(List<ExclusionItem> source)
        {
            foreach (var desc in ConnectionTypeManager.Descriptors)
            {
                if (desc.IsSystem || desc.TypeID == "VPN")
                {
                    continue;
                }

                ExclusionItem overallItem = new ExclusionItem(desc, TemplateManager.CreateDefaultTypeTemplate(desc.TypeID));

                overallItem.SvgName = desc.SvgName;
                overallItem.ImagePaletteType = desc.ImagePaletteType;

                source.Add(overallItem);

                foreach (var subDesc in desc.SubTemplateDescriptors)
                {
                    var subTemplateId = subDesc.SubTemplateID;
                    var typeId = desc.TypeID + subTemplateId;

                    ExclusionItem item = new ExclusionItem(desc,
                        TemplateManager.CreateDefaultTypeTemplate(typeId, subTemplateId));

                    item.TypeId = typeId;
                    item.Name = subDesc.Name;
                    item.SvgName = desc.SvgName;
                    item.ImagePaletteType = desc.ImagePaletteType;

                    source.Add(item);
                }
            }
        }

        /// <summary>
        /// A null item counts as included.
        /// </summary>
        private bool IsExcluded(ExclusionItem item)
        {
            if (item == null)
            {
                return false;
            }

            return this.excludedList.Contains(item.TypeId);
        }

        private void SelectFirstItem()
        {
            // Selects the first row in sorted order, which is the alphabetically first visible
            // type, if any.
            if (sortedModel.GetIterFirst(out TreeIter first))
            {
                tvTypeAvailability.Selection.SelectIter(first);
            }
        }

        private void FilterItems()
        {
            // Returning false from the callback keeps Foreach going over every row. The match is a
            // case-insensitive substring test on the name, done by upper-casing both sides, and an
            // empty search shows every row.
            this.storeTypeAvailability.Foreach((model, path, iter) =>
            {
                if (string.IsNullOrEmpty(txtSearch.Text))
                {
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, true);
                }
                else
                {
                    var visibility = ((ExclusionItem)model.GetValue(iter, MODEL_ITEM_COLUMN_ID)).Name.ToUpper().Contains(txtSearch.Text.ToUpper());
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, visibility);
                }

                return false;
            });
        }

        private void OnFilterTextChanged(object sender, EventArgs args)
        {
            FilterItems();
        }

        /// <summary>
        /// The toggled path is in sorted-model terms, so the item is looked up there rather than in
        /// the store.
        /// </summary>
        private void OnToggleAvailable(object sender, ToggledArgs args)
        {
            ExclusionItem assignment = GetAssignmentFromTreeView(args.Path);
            ModifyColumnCheckboxValue(MODEL_AVAILABLE_COLUMN_ID, assignment);
        }

        private void ModifyColumnCheckboxValue(int columnId, ExclusionItem item)
        {
            // Finds the row by reference to the same ExclusionItem and flips its flag in the
            // store, which the filter and sort models reflect.
            if (this.storeTypeAvailability.GetIterFirst(out TreeIter iter)) 
            {
                do
                {
                    var currentItem = (ExclusionItem) this.storeTypeAvailability.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    if (currentItem == item)
                    {
                        var value = (bool) this.storeTypeAvailability.GetValue(iter, columnId);
                        this.storeTypeAvailability.SetValue(iter, columnId, !value);
                        break;
                    }

                } while (this.storeTypeAvailability.IterNext(ref iter));
            }

            // The exclusion list, not the check box, decides the direction. Both start from the
            // same list, so they stay in step as long as every change goes through here.
            if (columnId == MODEL_AVAILABLE_COLUMN_ID)
            {
                if (this.IsExcluded(item))
                {
                    this.excludedList.Remove(item.TypeId);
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
                    this.excludedList.Add(item.TypeId);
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

        private ExclusionItem GetAssignmentFromTreeView(string path)
        {
            // Walks the top-level rows that the filter lets through in sorted order, comparing
            // path strings, and returns null when no row matches.
            if (this.sortedModel.GetIterFirst(out TreeIter iter))
            {
                do
                {
                    if (this.sortedModel.GetPath(iter).ToString() == path)
                    {
                        return (ExclusionItem) this.sortedModel.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    }
                } while (this.sortedModel.IterNext(ref iter));
            }

            return null;
        }
        #endregion
    }
}
