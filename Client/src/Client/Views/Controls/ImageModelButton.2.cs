using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Enums;
using Daldevel.RemoteDesktopManager.Managers;
using Gdk;
using GLib;
using Gtk;

namespace Client.Views.Controls
{
    /// <summary>
    /// Wraps an existing ModelButton and ensures its child is a Box with an Image at index 0 and a
    /// Label at index 1.
    /// </summary>
    public class ImageModelButton : ModelButton
    {
        private readonly Image image;
        private readonly Label label;

        public ImageModelButton(nint raw) : base(raw)
        {
            // The existing text is read before the child is rebuilt, then moved into the label.
            string text = string.Empty;
            if (!string.IsNullOrEmpty(base.Text))
            {
                text = base.Text;
            }

            Gtk.Box hbox = this.Child as Gtk.Box;

            if (hbox == null)
            {
                // Force a Box with default values
                Remove(this.Child);
                hbox = new Gtk.Box(Orientation.Horizontal, 5)
                {
                    Visible = true
                };
                Add(hbox);
            }

            // Check the current Adjustment till we got a image and a label
            if (hbox.Children.Length < 2)
            {
                // Force to the hbox to be clean
                hbox.ClearWidgets(default);

                hbox.Add(new Image());
                hbox.Add(new Label());
            }

            if (hbox.Children[1] is not Label childLabel)
            {
                // Force to the hbox children to be a Label in the second position
                hbox.Remove(hbox.Children[1]);
                childLabel = new Label();
                hbox.Add(childLabel);
                hbox.ReorderChild(childLabel, 1);
            }

            label = childLabel;

            if (hbox.Children[0] is not Image childImage)
            {
                // Force to the hbox children to be a Image in the first position
                hbox.Remove(hbox.Children[0]);
                childImage = new Image();
                hbox.Add(childImage);
                hbox.ReorderChild(childImage, 0);
            }

            image = childImage;

            Text = text;
            image.Visible = true;
            label.Visible = true;
        }

        public Pixbuf Image
        {
            get => image.Pixbuf;
            set => image.Pixbuf = value;
        }

        /// <summary>
        /// This hides ModelButton.Text, so a write through a ModelButton reference does not reach
        /// this label.
        /// </summary>
        public new string Text
        {
            get => label.Text;
            set => label.Text = value;
        }
    }
}
