/*
 * Edits the locally stored category color coding list in a sheet: a two-column table of color and
 * name, with add, remove and move buttons below it. The descriptors are copied into
 * workingDescriptors when the view loads, each button changes only that list, and the table takes
 * its row count from it, so every change is followed by ReloadData and UpdateButtonStates. Nothing
 * reaches the options until OK, which pulls edits from the cells, renumbers Order by row and
 * replaces the stored list before saving; Cancel discards the copy. OK and Cancel both hide the
 * shared color panel if one exists.
 */
using AppKit;
using Client.Controls;
using CoreGraphics;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.CategoryColorCoding;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;

namespace Client.Views.ColorCoding;

public class ManageColorCodingViewController : BaseViewController
{
    private ActionBar actionBar;
    private NSButton btnAdd;
    private NSButton btnMoveDown;
    private NSButton btnMoveUp;
    private NSButton btnRemove;
    private NSTableView tableView;

    private const string COLOR_COLUMN_ID = "Color";
    private const string NAME_COLUMN_ID = "Name";

    /// <summary>
    /// Working copy kept in table row order, so index i is row i; its Order values only become
    /// consistent on OK.
    /// </summary>
    private readonly List<CategoryColorCodingDescriptor> workingDescriptors = new();

    public ManageColorCodingViewController()
    {
    }

    public override void LoadView()
    {
        base.LoadView();

        this.View.TranslatesAutoresizingMaskIntoConstraints = false;

        var headerView = new HeaderView();
        headerView.TranslatesAutoresizingMaskIntoConstraints = false;
        headerView.Title = UIResources.lblLocalColorCoding;
        headerView.EmbedUnder(this.View);

        // Each stored descriptor is copied field by field in Order sequence, so edits here leave
        // the stored objects untouched until OK.
        var descriptors = CategoryColorCodingManagerBase.GetColorCodingDescriptors();

        foreach (var descriptor in descriptors.OrderBy(d => d.Order))
        {
            this.workingDescriptors.Add(new CategoryColorCodingDescriptor
            {
                ColorHex = descriptor.ColorHex,
                ColorID = descriptor.ColorID,
                Name = descriptor.Name,
                Order = descriptor.Order,
            });
        }

        this.tableView = new NSTableView();
        this.tableView.TranslatesAutoresizingMaskIntoConstraints = false;
        this.tableView.RowHeight = 24;
        this.tableView.UsesAlternatingRowBackgroundColors = true;
        this.tableView.AllowsMultipleSelection = false;

        // Column index 0 holds the color and index 1 the name, in the order they are added;
        // OnAddClick and SyncDescriptorsFromTableCells address cells by these indexes.
        var colorColumn = new NSTableColumn(COLOR_COLUMN_ID)
        {
            Title = UIResources.lblColor,
            Width = 60,
            MinWidth = 60,
            MaxWidth = 60,
        };
        this.tableView.AddColumn(colorColumn);

        var nameColumn = new NSTableColumn(NAME_COLUMN_ID)
        {
            Title = UIResources.lblName,
            Width = 250,
            MinWidth = 100,
        };
        this.tableView.AddColumn(nameColumn);

        // The data source only supplies the row count; the delegate reacts to selection changes.
        var tableDelegate = new ColorCodingTableDelegate(this);
        this.tableView.DataSource = new ColorCodingTableDataSource(this);
        this.tableView.Delegate = tableDelegate;

        var scrollView = new NSScrollView();
        scrollView.TranslatesAutoresizingMaskIntoConstraints = false;
        scrollView.DocumentView = this.tableView;
        scrollView.HasVerticalScroller = true;
        scrollView.BorderType = NSBorderType.BezelBorder;
        this.View.AddSubview(scrollView);

        this.actionBar = new ActionBar();
        this.actionBar.TranslatesAutoresizingMaskIntoConstraints = false;
        this.btnAdd = this.actionBar.AddActionButton(this.OnAddClick, NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.lblAdd);
        this.btnRemove = this.actionBar.AddActionButton(this.OnRemoveClick, NSImage.ImageNamed(NSImageName.RemoveTemplate), UIResources.lblRemove);
        this.btnMoveUp = this.actionBar.AddActionButton(this.OnMoveUpClick, NSImage.ImageNamed(NSImageName.GoUpTemplate), UIResources.lblMoveUp);
        this.btnMoveDown = this.actionBar.AddActionButton(this.OnMoveDownClick, NSImage.ImageNamed(NSImageName.GoDownTemplate), UIResources.lblMoveDown);
        this.View.AddSubview(this.actionBar);

        // The action bar's top sits one point above the scroll view's bottom so their borders
        // overlap, and its bottom must stay at least 8 points above the view's bottom.
        NSLayoutConstraint.ActivateConstraints([
            scrollView.TopAnchor.ConstraintEqualTo(headerView.BottomAnchor, 8),
            scrollView.LeadingAnchor.ConstraintEqualTo(this.View.LeadingAnchor, 20),
            scrollView.TrailingAnchor.ConstraintEqualTo(this.View.TrailingAnchor, -20),
            scrollView.HeightAnchor.ConstraintEqualTo(250),

            this.actionBar.TopAnchor.ConstraintEqualTo(scrollView.BottomAnchor, -1),
            this.actionBar.LeadingAnchor.ConstraintEqualTo(scrollView.LeadingAnchor),
            this.actionBar.TrailingAnchor.ConstraintEqualTo(scrollView.TrailingAnchor),
            this.actionBar.HeightAnchor.ConstraintEqualTo(21),
            this.actionBar.BottomAnchor.ConstraintLessThanOrEqualTo(this.View.BottomAnchor, -8),
        ]);

        this.View.PreferredSize = new CGSize(420, 400);

        // No row is selected yet, so this disables remove and both move buttons.
        this.UpdateButtonStates();
    }

    public override bool OnBeforeOKClick()
    {
        var baseValidated = base.OnBeforeOKClick();

        if (!baseValidated)
            return false;

        // Ending first responder status commits a name still being typed into its text field, so
        // the sync below reads the final value.
        this.View.Window?.MakeFirstResponder(null);

        this.SyncDescriptorsFromTableCells();

        // Update order property according to the table order
        for (var i = 0; i < this.workingDescriptors.Count; i++)
        {
            // For example, after the third of three rows is moved to the top, the rows get Order
            // 0, 1 and 2 in their new sequence, whatever Order they carried before.
            this.workingDescriptors[i].Order = i;
        }

        // The stored list is replaced as a whole, so removed rows disappear and added ones appear,
        // and then the options are saved.
        OptionManager.Options.ColorCodingDescriptors.Clear();
        OptionManager.Options.ColorCodingDescriptors.AddRange(this.workingDescriptors);

        OptionManager.SaveOptions(false);

        if (NSColorPanel.SharedColorPanelExists)
            NSColorPanel.SharedColorPanel.OrderOut(null!);

        return true;
    }

    /// <summary>
    /// Cancel leaves the options untouched; only an open color panel is hidden.
    /// </summary>
    protected override bool OnBeforeCancelClick()
    {
        if (NSColorPanel.SharedColorPanelExists)
            NSColorPanel.SharedColorPanel.OrderOut(null!);

        return base.OnBeforeCancelClick();
    }

    /// <summary>
    /// A new row starts gray with a placeholder name at the end of the list; its Order is
    /// provisional and is rewritten on OK.
    /// </summary>
    private void OnAddClick(object? sender, EventArgs e)
    {
        var newDescriptor = new CategoryColorCodingDescriptor
        {
            ColorHex = ColorTranslator.ToHtml(Color.Gray),
            Name = UIResources.lblNewName,
            Order = this.workingDescriptors.Count,
        };

        this.workingDescriptors.Add(newDescriptor);
        this.tableView.ReloadData();

        var newRow = this.workingDescriptors.Count - 1;
        this.tableView.SelectRow(newRow, false);
        this.tableView.ScrollRowToVisible(newRow);

        // Opens the name cell, column 1, of the new row for editing so it can be renamed at once.
        this.tableView.EditColumn(1, newRow, null!, true);

        this.UpdateButtonStates();
    }

    private void OnMoveDownClick(object? sender, EventArgs e)
    {
        var selectedRow = this.tableView.SelectedRow;

        // This also stops the last row from moving: with 3 rows, selected row 2 meets 2 >= 2 and
        // nothing happens.
        if (selectedRow < 0 || selectedRow >= this.workingDescriptors.Count - 1)
            return;

        var index = (int)selectedRow;
        (this.workingDescriptors[index], this.workingDescriptors[index + 1]) = (this.workingDescriptors[index + 1], this.workingDescriptors[index]);

        this.tableView.ReloadData();
        // Selection follows the moved item, so repeated clicks keep moving the same descriptor.
        this.tableView.SelectRow(selectedRow + 1, false);
        this.UpdateButtonStates();
    }

    private void OnMoveUpClick(object? sender, EventArgs e)
    {
        var selectedRow = this.tableView.SelectedRow;

        // Returns both when nothing is selected (-1) and when the first row is selected.
        if (selectedRow <= 0)
            return;

        var index = (int)selectedRow;
        (this.workingDescriptors[index], this.workingDescriptors[index - 1]) = (this.workingDescriptors[index - 1], this.workingDescriptors[index]);

        this.tableView.ReloadData();
        this.tableView.SelectRow(selectedRow - 1, false);
        this.UpdateButtonStates();
    }

    private void OnRemoveClick(object? sender, EventArgs e)
    {
        var selectedRow = this.tableView.SelectedRow;

        if (selectedRow < 0)
            return;

        this.workingDescriptors.RemoveAt((int)selectedRow);
        this.tableView.ReloadData();

        if (this.workingDescriptors.Count > 0)
        {
            // Keeps the selection at the same index, or on the new last row when the last one was
            // removed: removing row 2 of 3 leaves 2 rows and selects Math.Min(2, 1) = 1.
            var newIndex = Math.Min(selectedRow, this.workingDescriptors.Count - 1);
            this.tableView.SelectRow(newIndex, false);
        }

        this.UpdateButtonStates();
    }

    /// <summary>
    /// Reads values back from the cells currently shown. GetView is called with makeIfNecessary
    /// false, so a row without a live cell view returns null and keeps its working values. Blank
    /// names are ignored, and the well's color is stored as a hex string.
    /// </summary>
    private void SyncDescriptorsFromTableCells()
    {
        for (var i = 0; i < this.workingDescriptors.Count; i++)
        {
            // Sync name from the name field cell
            var nameCellView = this.tableView.GetView(1, i, false);

            if (nameCellView is NSTableCellView { TextField: not null } textCell)
            {
                var editedName = textCell.TextField.StringValue;

                if (!String.IsNullOrWhiteSpace(editedName))
                    this.workingDescriptors[i].Name = editedName;
            }

            // Sync color from the color well cell
            var colorCellView = this.tableView.GetView(0, i, false) as NSTableCellView;
            var colorWell = colorCellView?.Subviews.OfType<NSColorWell>().FirstOrDefault();

            if (colorWell is not null)
                this.workingDescriptors[i].ColorHex = colorWell.Color.ToHexString();
        }
    }

    /// <summary>
    /// SelectedRow is -1 with no selection, which disables all three buttons; move down also stays
    /// off on the last row.
    /// </summary>
    private void UpdateButtonStates()
    {
        var selectedRow = this.tableView.SelectedRow;
        this.btnRemove.Enabled = selectedRow >= 0;
        this.btnMoveUp.Enabled = selectedRow > 0;
        this.btnMoveDown.Enabled = selectedRow >= 0 && selectedRow < this.workingDescriptors.Count - 1;
    }

    private class ColorCodingTableDataSource : NSTableViewDataSource
    {
        private readonly ManageColorCodingViewController controller;

        public ColorCodingTableDataSource(ManageColorCodingViewController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// The row count comes straight from the working list, which is why every change to the
        /// list reloads the table.
        /// </summary>
        public override nint GetRowCount(NSTableView tableView)
        {
            return this.controller.workingDescriptors.Count;
        }
    }

    private class ColorCodingTableDelegate : NSTableViewDelegate
    {
        private readonly ManageColorCodingViewController controller;

        public ColorCodingTableDelegate(ManageColorCodingViewController controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Recomputes which buttons apply whenever the table reports a new selection.
        /// </summary>
        public override void SelectionDidChange(NSNotification notification)
        {
            this.controller.UpdateButtonStates();
        }

        /// <summary>
        /// Finds the row through the cell view that holds the well and writes its color as hex at
        /// once; a row outside the working list is ignored.
        /// </summary>
        private void OnColorWellActivated(object? sender, EventArgs e)
        {
            if (sender is not NSColorWell colorWell)
                return;

            if (colorWell.Superview is not NSTableCellView cellView)
                return;

            var row = this.controller.tableView.RowForView(cellView);

            if (row >= 0 && row < this.controller.workingDescriptors.Count)
                this.controller.workingDescriptors[(int)row].ColorHex = colorWell.Color.ToHexString();
        }

        /// <summary>
        /// A blank name is refused by putting the stored name back into the field; otherwise the
        /// new name is stored for that row.
        /// </summary>
        private void OnTextFieldEditingEnded(object? sender, EventArgs e)
        {
            if (sender is not NSTextField textField)
                return;

            if (textField.Superview is not NSTableCellView cellView)
                return;

            var row = this.controller.tableView.RowForView(cellView);

            if (row >= 0 && row < this.controller.workingDescriptors.Count)
            {
                var newValue = textField.StringValue;

                if (!String.IsNullOrWhiteSpace(newValue))
                {
                    this.controller.workingDescriptors[(int)row].Name = newValue;
                }
                else
                {
                    textField.StringValue = this.controller.workingDescriptors[(int)row].Name;
                }
            }
        }
    }
}
