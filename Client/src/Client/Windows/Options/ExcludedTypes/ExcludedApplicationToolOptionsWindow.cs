/*
 * Lets the user pick which session tools stay available, by keeping a list of excluded tool IDs in
 * step with a checkbox list. The constructor wraps each given SessionTool in an ExclusionItem and
 * rebuilds the store rows from those items. It points a filter model at the store's visibility
 * column and a sorted model at its name column. The ExcludedTypes setter reloads the rows so each
 * checkbox reflects the new list, and toggles flip a row and update the list at once. OK
 * reconciles the list against every row before closing, and the getter hands back the final IDs.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.OpenScripting;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using Client.Helpers;

namespace Client.Windows.Options.ExcludedTypes
{
    public class ExcludedApplicationToolOptionsWindow : BaseModalDialog
    {
        /// <summary>
        /// Store column layout: 0 available flag, 1 icon, 2 name, 3 the ExclusionItem, 4 search
        /// visibility; AddToList appends values in exactly this order.
        /// </summary>
        private const int MODEL_AVAILABLE_COLUMN_ID = 0;
        private const int MODEL_NAME_COLUMN_ID = 2;
        private const int MODEL_ITEM_COLUMN_ID = 3;
        private const int MODEL_VISIBLE_COLUMN_ID = 4;

        [BuilderObject]
        private readonly Image imgHeader;

        [BuilderObject]
        private readonly Entry txtSearch;

        [BuilderObject]
        private readonly TreeView tvTypeAvailability;

        [BuilderObject]
        private readonly ListStore storeTypeAvailability;

        [BuilderObject]
        private readonly TreeModelFilter filteredModel;

        [BuilderObject]
        private readonly TreeModelSort sortedModel;

        /// <summary>
        /// Type IDs of excluded tools; a row's checkbox starts cleared when its item's TypeId is in
        /// here.
        /// </summary>
        private readonly List<string> excludedList = new List<string>();

        /// <summary>
        /// Items currently shown as rows. LoadList clears this list before re-adding, which is why
        /// callers hand it a copy made with ToArray rather than a live view of the list.
        /// </summary>
        private readonly List<ExclusionItem> items = new List<ExclusionItem>();
        private readonly SessionTool[] sessionTools;

        public ExcludedApplicationToolOptionsWindow(SessionTool[] sessionTools) : this(sessionTools, BuilderHelper.CreateBuilder())
        {
        }

        private ExcludedApplicationToolOptionsWindow(SessionTool[] sessionTools, Builder builder) : base(builder.GetRawOwnedObject(nameof(ExcludedApplicationToolOptionsWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.sessionTools = sessionTools;

            // Rows whose column 4 is false are hidden by the filter; sorting is by name, A to Z.
            filteredModel.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
            sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

            // FillLists must run first so items holds every tool. LoadList then clears the store
            // and items and re-adds each one from the copy, setting checkboxes from excludedList,
            // which is still empty here.
            FillLists(items);
            LoadList(items.ToArray());
            SelectFirstItem();
        }

        public string[] ExcludedTypes
        {
            // Returns a new array, so callers can't change the internal list through it.
            get => excludedList.ToArray();

            set
            {
                excludedList.Clear();

                // A null or empty value leaves the list cleared and reloads the rows.
                if (ArrayUtils.IsNullOrEmpty(value))
                {
                    LoadList(items.ToArray());
                    return;
                }

                // Reloading after adding makes each checkbox match the new IDs; e.g. setting ["a"]
                // unchecks only the row whose TypeId is "a".
                excludedList.AddRange(value);
                LoadList(items.ToArray());
            }
        }

        private void AddToList(ExclusionItem item)
        {
            items.Add(item);

            // Each new row starts visible (column 4 true) and is checked unless its TypeId is
            // excluded.
            storeTypeAvailability.AppendValues(
                !IsExcluded(item),
                ImageResources.GetSvgSmallImage(item.SvgName, ImagePaletteType.color, ImageEffect.None).ToPixbuf(),
                item.Name, item, true);
        }

        private void LoadList(ExclusionItem[] items)
        {
            if (this.items == null)
            {
                return;
            }

            storeTypeAvailability.Clear();
            this.items.Clear();

            if (items != null)
            {
                items.ForEach(AddToList);
            }
        }

        /// <summary>
        /// Only adds to the given list; the store is filled later by LoadList.
        /// </summary>
        private void FillLists(List<ExclusionItem> source)
        {
            foreach(var sessionTool in sessionTools)
            {
                var item = new ExclusionItem(sessionTool);
                item.SvgName = sessionTool.svgName;
                source.Add(item);
            }
        }

        private bool IsExcluded(ExclusionItem item)
        {
            if (item == null)
            {
                return false;
            }

            // Ordinal, case-sensitive lookup.
            return excludedList.Contains(item.TypeId);
        }

        private void SelectFirstItem()
        {
            if (sortedModel.GetIterFirst(out TreeIter iter))
            {
                tvTypeAvailability.Selection.SelectIter(iter);
            }
        }

        private void SaveExclusions()
        {
            // Walks every store row, including ones hidden by the search, and returning false
            // continues the walk. For a checked row, every matching ID is dropped ignoring case,
            // so "Tool" and "tool" both go. For an unchecked row, its ID is added once.
            storeTypeAvailability.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
            {
                var item = model.GetValue(iter, MODEL_ITEM_COLUMN_ID) as ExclusionItem; 

                if (item == null)
                {
                    return false;
                }

                if ((bool)model.GetValue(iter, MODEL_AVAILABLE_COLUMN_ID))
                {
                    excludedList.RemoveAll(x => string.Equals(x, item.TypeId, StringComparison.OrdinalIgnoreCase));
                }
                else if (!excludedList.Contains(item.TypeId))
                {
                    excludedList.Add(item.TypeId);
                }

                return false;
            });
        }

        private void FilterItems()
        {
            storeTypeAvailability.Foreach(delegate(ITreeModel model, TreePath path, TreeIter iter)
            {
                if (string.IsNullOrEmpty(txtSearch.Text))
                {
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, true);
                }
                else
                {
                    // Case-insensitive substring match: searching "term" keeps a row named
                    // "Terminal" because "TERMINAL" contains "TERM".
                    var visible = ((ExclusionItem)model.GetValue(iter, MODEL_ITEM_COLUMN_ID)).Name.ToUpper().Contains(txtSearch.Text.ToUpper());
                    model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, visible); 
                }
                
                return false;
            });
        }

        private void ModifyColumnCheckboxValue(int columnId, ExclusionItem item)
        {
            if (storeTypeAvailability.GetIterFirst(out TreeIter iter))
            {
                do
                {
                    // Matched by reference, so the exact ExclusionItem stored in column 3 is
                    // needed, not an equal copy.
                    if (ReferenceEquals(storeTypeAvailability.GetValue(iter, MODEL_ITEM_COLUMN_ID), item))
                    {
                        var currentValue = (bool)storeTypeAvailability.GetValue(iter, columnId);
                        storeTypeAvailability.SetValue(iter, columnId, !currentValue);
                        break;
                    }
                } while (storeTypeAvailability.IterNext(ref iter));
            }

            // Only the availability column also updates excludedList: an excluded item is removed
            // because it is now available, otherwise its ID is added.
            if (columnId == MODEL_AVAILABLE_COLUMN_ID) 
            {
                if (IsExcluded(item))
                {
                    excludedList.Remove(item.TypeId);
                }
                else 
                {
                    excludedList.Add(item.TypeId);
                }
            }
        }

        /// <summary>
        /// Walks the sorted rows from the first and compares each row's sorted-model path string
        /// with the given path. Returns null when nothing matches.
        /// </summary>
        private ExclusionItem GetAssignmentFromTreeView(string path)
        {
            if (sortedModel.GetIterFirst(out TreeIter iter))
            {
                do
                {
                    if (sortedModel.GetPath(iter).ToString() == path)
                    {
                        return (ExclusionItem)sortedModel.GetValue(iter, MODEL_ITEM_COLUMN_ID);
                    }
                } while (sortedModel.IterNext(ref iter));
            }

            return null;
        }

        private void OnFilterTextChanged(object sender, EventArgs args)
        {
            FilterItems();
        }

        private void OnToggleAvailable(object sender, ToggledArgs args)
        {
            ExclusionItem item = GetAssignmentFromTreeView(args.Path);
            ModifyColumnCheckboxValue(MODEL_AVAILABLE_COLUMN_ID, item);
        }

        private void OnOk(object sender, EventArgs args)
        {
            // Reconciles the list from the rows before responding, so ExcludedTypes read after OK
            // reflects every checkbox.
            SaveExclusions();
            Respond(ResponseType.Ok);
            Hide();
        }

        private class ExclusionItem
        {
            /// <summary>
            /// Name and TypeId are copied from the tool's Name and ID; SvgName is set separately by
            /// FillLists.
            /// </summary>
            public ExclusionItem(SessionTool sessionTool)
            {
                this.Name = sessionTool.Name;
                this.SessionTool = sessionTool;
                TypeId = sessionTool.ID;
            }

            public string SvgName { get; set; }

            public String Name { get; set; }

            public SessionTool SessionTool { get; set; }

            public string TypeId { get; private set; }



        }

    }
}
