/*
 * Wraps an existing native ModelButton and restructures its child into a horizontal box holding an
 * image at index 0 and a label at index 1. Anything that does not fit that layout is replaced, so
 * the Image and Text properties can read and write those two widgets directly.
 */
using Gdk;
using Gtk;
using Daldevel.RemoteDesktopManager;

namespace Client.Views.Controls
{
    /// <summary>
    /// Wrapper around a <see cref="ModelButton"/> with added Image support
    /// <remarks>Only allows one button and images cannot be removed</remarks>
    /// </summary>
    public class ImageModelButton : ModelButton
    {
        private readonly Image image;
        private readonly Label label;
        public ImageModelButton(nint raw) : base(raw)
        {
            // The button's text is read before its children are replaced, then written into the
            // box's label at the end.
            string txt = string.Empty;
            if (!string.IsNullOrEmpty(base.Text))
            {
                txt = base.Text;
            }
            if (Child is not Box box)
            {
                Remove(Child);
                box = new Box(Orientation.Horizontal, 5) { Visible = true };
                Add(box);
            }

            // With fewer than two children, the box is emptied and refilled with a new image and
            // label, so the checks below find both in place.
            if (box.Children.Length < 2)
            {
                box.ClearWidgets();
                box.Add(new Image());
                box.Add(new Label());
            }

            if (box.Children[1] is not Label label)
            {
                box.Remove(box.Children[1]);
                label = new Label();
                box.Add(label);
                box.ReorderChild(label, 1);
            }

            this.label = label;
            if (box.Children[0] is not Image image)
            {
                box.Remove(box.Children[0]);

                image = new Image();
                box.Add(image);
                box.ReorderChild(image, 0);
            }

            this.image = image;

            Text = txt;
            this.image.Visible = true;
            this.label.Visible = true;
        }

        public Pixbuf Image
        {
            get => image.Pixbuf;
            set => image.Pixbuf = value;
        }

        /// <summary>
        /// Hides the base Text so that text goes to the box's label.
        /// </summary>
        public new string Text
        {
            get => label.Text;
            set => label.Text = value;
        }
    }
}
