/*
 * Wraps an existing native menu item and rebuilds its child as a horizontal box holding an Image
 * at index 0 and an AccelLabel at index 1. Any missing or wrong child is replaced and reordered
 * into place. The Image and Label properties then read and write those two widgets directly.
 */
using System;
using Daldevel.RemoteDesktopManager.Extensions;
using Gdk;
using GLib;
using Gtk;

namespace Client.Views.Controls;

public class MenuItemWithImage : MenuItem
{
    private readonly Image image;
    private readonly AccelLabel label;

    public MenuItemWithImage(nint raw) : base(raw)
    {
        // The existing label text is saved before the child is replaced, then written back through
        // the new Label property.
        string label = string.Empty;

        if (!string.IsNullOrEmpty(base.Label))
        {
            label = base.Label;
        }

        if (Child is not Box box)
        {
            this.Remove(this.Child);
            box = new Box(Orientation.Horizontal, 5) { Visible = true };
            Add(box);
        }

        // With fewer than two children the box is emptied and rebuilt with a fresh image and
        // label.
        if (box.Children.Length < 2)
        {
            box.ClearWidgets();
            box.Add(new Image());
            box.Add(new AccelLabel(""));
        }

        if (box.Children[1] is not AccelLabel labelChild)
        {
            box.Remove(box.Children[1]);
            labelChild = new AccelLabel("") { Hexpand = true };
            box.Add(labelChild);
            box.ReorderChild(labelChild, 1);
        }
        
        this.label = labelChild;
        
        if (box.Children[0] is not Image imageChild)
        {
            box.Remove(box.Children[0]);
            imageChild = new Image();
            box.Add(imageChild);
            box.ReorderChild(imageChild, 0);
        }
        
        this.image = imageChild;
        
        // This uses the hiding Label property, so the saved text goes into the AccelLabel.
        Label = label;
        this.image.Visible = true;
        this.label.Visible = true;
    }

    public Pixbuf Image
    {
        get => this.image.Pixbuf;
        set => this.image.Pixbuf = value;
    }

    public new string Label
    {
        get => this.label.Text;
        set => this.label.Text = value;
    }
}
