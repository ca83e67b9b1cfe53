/*
 * An image menu item starts visible and enabled and adds convenience properties. Image converts
 * between the Gtk.Image pixbuf and Daldevel.Drawing.Image, Text maps to Label, Name also seeds the
 * widget tag, and Bold rewrites the label markup.
 */
using Client.Utils;
using Daldevel.Drawing;
using Gdk;
using Gtk;

namespace Client.Views.Controls
{
    public class QuickConnectMenuItem : ImageMenuItem
    {
        public QuickConnectMenuItem()
        {
            this.Visible = true;
            this.Sensitive = true;
        }

        public Daldevel.Drawing.Image Image
        {
            // Returns default when the item has no Gtk.Image.
            get => base.Image as Gtk.Image is { } image ? (Daldevel.Drawing.Image)image.Pixbuf : default;
            set => base.Image = new Gtk.Image((Pixbuf)value) { Visible = true, Sensitive = true };
        }

        public new string Name
        {
            get => base.Name;
            set
            {
                base.Name = value;

                // Only the first name becomes the tag; later renames leave an existing tag alone.
                if (WidgetUtils.GetTag<object>(this) == null)
                    WidgetUtils.SetTag(this, value);
            }
        }

        public string Text
        {
            get => this.Label;
            set => this.Label = value;
        }

        public bool Bold
        {
            set
            {
                var label = WidgetUtils.GetFirstChildOfType<Gtk.Label>(this);
                
                if (label == null)
                {
                    return;
                }

                label.UseMarkup = true;
                // True wraps the current label text in b tags; false writes the plain text back as
                // markup.
                label.Markup = value ? $"<b>{label.Text}</b>" : label.Text;
            }
        }
    }
}
