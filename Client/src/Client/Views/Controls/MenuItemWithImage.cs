/*
 * Menu item built on an existing native widget that rearranges the item's child into a horizontal
 * box, with an image at index 0 and an accelerator label at index 1. The constructor keeps the
 * original label text and replaces a child that is not a box with a new box. It refills a box that
 * has fewer than two children, and swaps out any slot holding the wrong widget type, moving the
 * new widget back to that index. Image and Label then read and write those two inner widgets.
 */
using Client.Helpers;
using Daldevel.RemoteDesktopManager;
using Gdk;
using Gtk;

namespace Client.Views.Controls
{
    public class MenuItemWithImage : MenuItem
    {
        private readonly Gtk.Image image;
        private readonly AccelLabel label;

        public MenuItemWithImage(nint raw) : base(raw)
        {
            string labelText = string.Empty;
            // The text is read through base.Label before the child is restructured and written
            // into the inner label at the end, so the caption survives the swap.
            if (!string.IsNullOrEmpty(base.Label))
            {
                labelText = base.Label;
            }

            var box = this.Child as Box;

            if (box == null)
            {
                Remove(Child);

                box = new Box(Orientation.Horizontal, 5) { Visible = true };

                Add(box);
            }

            if (box.Children.Length < 2)
            {
                box.ClearWidgets();
                box.Add(new Gtk.Image());
                box.Add(new AccelLabel(""));
            }

            if (!(box.Children[1] is AccelLabel l))
            {
                box.Remove(box.Children[1]);
                l = new AccelLabel("") { Hexpand = true };

                box.Add(l);

                box.ReorderChild(l, 1);
            }

            label = l;

            if (!(box.Children[0] is Gtk.Image l2))
            {
                box.Remove(box.Children[0]);
                l2 = new Gtk.Image();

                box.Add(l2);

                box.ReorderChild(l2, 0);
            }

            image = l2;

            Label = labelText;

            image.Visible = true;
            label.Visible = true;
        }

        public Pixbuf Image
        {
            get
            {
                return image.Pixbuf;
            }
            set
            {
                image.Pixbuf = value;
            }
        }

        public new string Label
        {
            get
            {
                return label.Text;
            }
            set
            {
                label.Text = value;
            }
        }
    }
}
