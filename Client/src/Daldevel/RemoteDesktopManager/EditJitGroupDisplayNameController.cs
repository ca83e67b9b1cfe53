/*
 * Shows a small view with one text field for editing a JIT group's display name, prefilled from
 * the group. Callers read the entered text through DisplayName; this class never changes the group
 * itself.
 */
using Client;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.UIGrid;
namespace Daldevel.RemoteDesktopManager;

using CoreGraphics;

public class EditJitGroupDisplayNameController : BaseViewController
{
    private readonly PamJitGroup _group;
    private UITextFieldCell _displayNameCell;

    public EditJitGroupDisplayNameController(PamJitGroup group)
    {
        _group = group;
    }

    /// <summary>
    /// Gets the display name entered by the user.
    /// </summary>
    public string DisplayName => _displayNameCell?.NativeTextField?.StringValue ?? string.Empty;

    public override void LoadView()
    {
        base.LoadView();
        BuildUIGrid();
    }

    private void BuildUIGrid()
    {
        var uiGrid = new UIGrid.UIGrid(Class.Name ?? nameof(EditJitGroupDisplayNameController));
        var box = uiGrid.CreateBox();

        // Display Name row
        var displayNameLabel = new UILabelCell(UIResources.lblDisplayName, 200);
        _displayNameCell = new UITextFieldCell(250);
        // A null group display name shows as an empty field. Until LoadView runs, DisplayName
        // returns an empty string because the cell does not exist yet.
        _displayNameCell.NativeTextField.StringValue = _group.DisplayName ?? string.Empty;

        box.CreateStandardRow(displayNameLabel, _displayNameCell);

        uiGrid.EmbedUnder((NSView)View);

        var minSize = uiGrid.GetMinimumSize(false, false);
        View.PreferredSize = new CGSize(minSize.Width, minSize.Height);
    }
}
