/*
 * Lets the user mark which connection types of one item kind are available, with a search box and
 * a checkbox per type. The constructor picks a header image for the item kind. It builds an
 * ExclusionItem for each supported, non-system descriptor and loads them into a list store, which
 * is shown through a filter on the visibility column and a sort by name. Toggling a checkbox flips
 * the store value and updates excludedList at once. On Ok, SaveExclusions recomputes the list from
 * every row's checkbox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gdk;
using Gtk;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;
using ImageResources = Daldevel.RemoteDesktopManager.Managers.ImageResources;

namespace Client.Windows.Options.ExcludedTypes;

public class ExcludedTypeOptionsWindow : BaseModalDialog
{
    /// <summary>
    /// Store columns are: 0 the availability checkbox, 1 the icon, 2 the name, 3 the ExclusionItem
    /// and 4 the visibility flag used by the filter. AddToList appends values in that order.
    /// </summary>
    private const int MODEL_AVAILABLE_COLUMN_ID = 0;
    private const int MODEL_NAME_COLUMN_ID = 2;
    private const int MODEL_ITEM_COLUMN_ID = 3;
    private const int MODEL_VISIBLE_COLUMN_ID = 4;

    [Builder.Object] private readonly Image imgHeader;
    [Builder.Object] private readonly Entry txtSearch;
    [Builder.Object] private readonly TreeView tvTypeAvailability;
    [Builder.Object] private readonly ListStore storeTypeAvailability;
    [Builder.Object] private readonly TreeModelFilter filteredModel;
    [Builder.Object] private readonly TreeModelSort sortedModel;
    private readonly IConnectionTypeDescriptor[] descriptors;
    /// <summary>
    /// Selects the header image; item kinds not listed in the constructor's switch leave imgHeader
    /// unchanged.
    /// </summary>
    private readonly ItemTypeEnum itemType;

    private readonly List<string> excludedList = [];
    private readonly List<ExclusionItem> items = [];

    public ExcludedTypeOptionsWindow(IConnectionTypeDescriptor[] descriptors, ItemTypeEnum itemType)
        : this(descriptors, itemType, BuilderHelper.CreateBuilder())
    {
    }

    private ExcludedTypeOptionsWindow(IConnectionTypeDescriptor[] descriptors, ItemTypeEnum itemType,
        Builder builder) : base(
        builder.GetRawOwnedObject("ExcludedTypeOptionsWindow"))
    {
        builder.Autoconnect(this);

        BuilderHelper.Translate(this);

        this.descriptors = descriptors;
        this.itemType = itemType;

        switch (this.itemType)
        {
            case ItemTypeEnum.Contact:
                imgHeader.Pixbuf = ImageResources.RibbonContactLarge;
                break;
            case ItemTypeEnum.Credential:
                imgHeader.Pixbuf = ImageResources.RibbonCredentialsLarge;
                break;
            case ItemTypeEnum.Document:
                imgHeader.Pixbuf = ImageResources.RibbonDocumentLarge;
                break;
            case ItemTypeEnum.Group:
                imgHeader.Pixbuf = ImageResources.RibbonGroupLarge;
                break;
            case ItemTypeEnum.DataEntry:
                imgHeader.Pixbuf = ImageResources.RibbonDataEntryLarge;
                break;
            case ItemTypeEnum.SessionTool:
                imgHeader.Pixbuf = ImageResources.RibbonSessionToolLarge;
                break;
            case ItemTypeEnum.VPN:
                imgHeader.Pixbuf = ImageResources.RibbonVPNLarge;
                break;
            case ItemTypeEnum.Synchronizer:
                imgHeader.Pixbuf = ImageResources.RibbonSynchronizeLarge;
                break;
        }

        // Rows with false in column 4 are hidden by the filter; FilterItems sets that column.
        filteredModel.VisibleColumn = MODEL_VISIBLE_COLUMN_ID;
        sortedModel.SetSortColumnId(MODEL_NAME_COLUMN_ID, SortType.Ascending);

        FillLists(items);
        // A copy is passed because LoadList clears items before re-adding them; passing the list
        // itself would empty it first and load nothing.
        LoadList(items.ToArray());
        SelectFirstItem();
    }

    public string[] ExcludedTypes
    {
        get => excludedList.ToArray();
        set
        {
            excludedList.Clear();

            if (!value.IsNullOrEmpty()) excludedList.AddRange(value);
            // Reloads the rows so each checkbox reflects the new list; a copy is passed for the
            // same reason as in the constructor.
            LoadList(items.ToArray());
        }
    }

    private void AddToList(ExclusionItem item)
    {
        items.Add(item);
        // A row's checkbox starts checked when its type is not excluded, and every row starts
        // visible whatever the current search text is.
        storeTypeAvailability.AppendValues(
            !IsExcluded(item),
            ImageResources.GetSvgSmallImage(item.SvgName, item.ImagePaletteType).ToPixbuf(),
            item.Name,
            item,
            true);
    }

    private void LoadList(ExclusionItem[] items)
    {
        if (this.items == null) return;
        storeTypeAvailability.Clear();
        this.items.Clear();

        items?.ForEach(AddToList);
    }

    private void FillLists(List<ExclusionItem> source)
    {
        foreach (var typeDescriptor in descriptors)
        {
            if (!typeDescriptor.IsSystem && typeDescriptor.IsSupported)
            {
                ExclusionItem item =
                    new ExclusionItem(typeDescriptor,
                        TemplateManager.CreateDefaultTypeTemplate(typeDescriptor.TypeID));
                item.SvgName = typeDescriptor.SvgName;
                item.ImagePaletteType = typeDescriptor.ImagePaletteType;
                source.Add(item);
            }
        }
    }

    private bool IsExcluded(ExclusionItem item)
    {
        if (item is null) return false;

        // The match is case-sensitive, unlike the removals in SaveExclusions.
        return excludedList.Contains(item.TypeId);
    }


    private void SelectFirstItem()
    {
        if (sortedModel.GetIterFirst(out TreeIter iter)) tvTypeAvailability.Selection.SelectIter(iter);
    }

    #region Save

    private void SaveExclusions()
    {
        // Returning false from the callback moves on to the next row, so every row is visited. A
        // checked row removes its type ID, ignoring case; an unchecked row adds it once.
        storeTypeAvailability.Foreach((model, path, iter) =>
        {
            object treeValue = model.GetValue(iter, MODEL_ITEM_COLUMN_ID);

            if (treeValue is not ExclusionItem item) return false;

            if ((bool)model.GetValue(iter, MODEL_AVAILABLE_COLUMN_ID))
                excludedList.RemoveAll(x => string.Equals(x, item.TypeId, StringComparison.OrdinalIgnoreCase));
            else if (!excludedList.Contains(item.TypeId)) excludedList.Add(item.TypeId);

            return false;
        });
    }

    #endregion

    #region Filter

    private void FilterItems()
    {
        storeTypeAvailability.Foreach((model, path, iter) =>
        {
            if (string.IsNullOrEmpty(txtSearch.Text)) model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, true);
            else
            {
                // Upper-casing both sides makes the substring test ignore case, so "web" matches a
                // name such as "Web Browser".
                bool match = ((ExclusionItem)model.GetValue(iter, MODEL_ITEM_COLUMN_ID)).Name.ToUpper()
                    .Contains(txtSearch.Text.ToUpper());

                model.SetValue(iter, MODEL_VISIBLE_COLUMN_ID, match);
            }

            return false;
        });
    }

    #endregion

    #region Helpers

    private void ModifyColumnCheckboxValue(int columnId, ExclusionItem item)
    {
        if (storeTypeAvailability.GetIterFirst(out TreeIter iter))
        {
            do
            {
                // Finds the row by comparing item references, then flips the value stored in the
                // given column of that row.
                if ((ExclusionItem)storeTypeAvailability.GetValue(iter, MODEL_ITEM_COLUMN_ID) == item)
                {
                    bool currentValue = (bool)storeTypeAvailability.GetValue(iter, columnId);
                    storeTypeAvailability.SetValue(iter, columnId, !currentValue);
                    break;
                }
            } while (storeTypeAvailability.IterNext(ref iter));
        }

        // Only the availability column is mirrored into excludedList. Example: toggling an
        // available row with type ID "X" adds "X", and toggling it again removes it.
        if (columnId == MODEL_AVAILABLE_COLUMN_ID)
        {
            if (IsExcluded(item))
                excludedList.Remove(item.TypeId);
            else excludedList.Add(item.TypeId);
        }
    }

    /// <summary>
    /// Maps a path string from the toggle event to its item by walking the top-level rows of the
    /// sorted model and comparing each row's path text. For example, "2" is the third row in name
    /// order. Returns null when no row matches.
    /// </summary>
    private ExclusionItem GetAssignmentFromTreeView(string path)
    {
        if (sortedModel.GetIterFirst(out TreeIter iter))
        {
            do
            {
                if (sortedModel.GetPath(iter).ToString() == path)
                    return (ExclusionItem)sortedModel.GetValue(iter, MODEL_ITEM_COLUMN_ID);
            } while (sortedModel.IterNext(ref iter));
        }

        return null;
    }

    #endregion

    #region Event Handlers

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
        // The store is read again here, so the final list follows the checkboxes as they stand
        // when Ok is pressed.
        SaveExclusions();

        Respond(ResponseType.Ok);
        Hide();
    }

    #endregion

    /// <summary>
    /// Row payload built from a descriptor. Name and TypeId are copied from the descriptor at
    /// construction, and TypeId can be set only inside the class.
    /// </summary>
    private class ExclusionItem(IConnectionTypeDescriptor descriptor, Connection connection)
    {
        public Connection Connection { get; set; } = connection;
        public ImagePaletteType ImagePaletteType { get; set; }
        public string Name { get; set; } = descriptor.Name;
        public string SvgName { get; set; }
        public string TypeId { get; private set; } = descriptor.TypeID;
    }
}
