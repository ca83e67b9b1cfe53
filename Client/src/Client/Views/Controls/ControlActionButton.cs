/*
 * Wraps a Gtk widget as a command-bearing action, carrying its display text, SVG icon name and
 * palette, and optional drop-down items. Assigning Widget binds it through the base ActionButton
 * and attaches the command only if CanExecute is already true, so CanExecute has to be set before
 * Widget. Both AddSubMenuItems overloads find the submenu from the widget's concrete type and
 * append to it. The array overload throws for unknown widget types, while the single-item overload
 * ignores them.
 */
using Daldevel.Images;
using Daldevel.RemoteDesktopManager.Managers;
using Client.Views.Controls.Ribbon;
using Gtk;

namespace Client.Views.Controls;

public class ControlActionButton : ActionButton
{
    private string text;

    public ControlActionButton(ControlType type = ControlType.Button, bool allowCommand = true)
        : base(null, allowCommand)
    {
        ControlType = type;
    }

    public ImagePaletteType ImagePaletteType { get; set; } = ImagePaletteType.Dark;
    public bool CanExecute { get; set; } = true;
    public ControlType ControlType { get; set; }
    public bool Ellipsis { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// Both images are looked up on every read, so a change to SvgName or ImagePaletteType shows on
    /// the next access.
    /// </summary>
    public Daldevel.Drawing.Image RibbonLargeImage => ImageResources.GetSvgLargeImage(SvgName, ImagePaletteType);
    public Daldevel.Drawing.Image RibbonSmallImage => ImageResources.GetSvgSmallImage(SvgName, ImagePaletteType);
    public string SvgName { get; set; }
    public string Text
    {
        // Example: text "Export" with Ellipsis true reads back as "Export..."; the stored value
        // never holds the dots.
        get => text + (Ellipsis ? "..." : string.Empty);
        set => text = value;
    }

    public new Widget Widget
    {
        get => base.Widget;
        set
        {
            base.Widget = value;
            // Setting CanExecute after this point neither adds nor removes the command on the
            // widget.
            if (CanExecute)
            {
                base.AddCommandOnWidget();
            }
        }
    }

    public List<ControlActionButton>[] DropDownItems { get; set; }
    
    public static implicit operator Widget(ControlActionButton button) => button.Widget;

    public void AddSubMenuItems(params Widget[] items)
    {
        // RibbonMenuToolButton is matched before MenuToolButton, so a widget that fits both uses
        // its own Menu property.
        var menu = Widget switch
        {
            MenuItem menuItem => menuItem.Submenu as Menu,
            RibbonMenuToolButton ribbonMenuToolButton => ribbonMenuToolButton.Menu,
            MenuToolButton menuToolButton => menuToolButton.Menu as Menu,
            _ => throw new ArgumentOutOfRangeException(nameof(Widget), Widget.GetType(), "Widget is not a known menu item widget")
        };

        // A matching widget that has no submenu is skipped quietly.
        if (menu is null)
            return;

        foreach (Widget widget in items)
        {
            menu.Add(widget);
        }
    }
    
    /// <summary>
    /// Unlike the array overload, an unknown widget type or a missing submenu here leaves the item
    /// unadded, with no exception.
    /// </summary>
    public void AddSubMenuItems(Widget item)
    {
        switch (Widget)
        {
            case MenuItem menuItem:
                (menuItem.Submenu as Menu)?.Add(item);
                break;
            case RibbonMenuToolButton ribbonMenuToolButton:
                ribbonMenuToolButton.Menu?.Add(item);
                break;
            case MenuToolButton menuToolButton:
                (menuToolButton.Menu as Menu)?.Add(item);
                break;
        }
    }
}
