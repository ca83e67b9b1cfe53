/*
 * Builds a tab header from an optional icon, a title label and an optional close button, packed
 * left to right in a horizontal box. The original title and image are kept so that text suffixes
 * and icon overlays can be replaced or removed later. The close button forwards to the OnClose
 * action when one is assigned.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using System;

namespace Client.Views.Controls
{
    public class TabHeader : Gtk.EventBox
    {
        private Gtk.Image image;
        private Image originalImage;
        private Gtk.Label label;
        private string originalTitle;
        private Gtk.Box box;

        public TabHeader(string title, Image image, bool canClose = false)
        {
            box = new Gtk.Box(Gtk.Orientation.Horizontal, 0);
            SetupHeader(title, image, canClose);
        }

        public Action OnClose { private get; set; }

        public Gdk.Pixbuf Image
        {
            get { return image?.Pixbuf;}
            set { image.Pixbuf = value; }
        }

        public void SetOverlay(Image overlay)
        {
            // A null overlay rebuilds the icon from the original image, which discards any overlay
            // drawn earlier.
            if (overlay == null)
            {
                image.Pixbuf = originalImage.ToPixbuf();
                return;
            }

            Gdk.Pixbuf thisImage = overlay.ToPixbuf();

            if (thisImage != null)
            {
                // The overlay is drawn onto a fresh copy at scale 1 and offset 0, clipped to the
                // icon's size, so the previous pixbuf object is left unchanged.
                image.Pixbuf = image.Pixbuf.Copy();
                thisImage.Composite(image.Pixbuf, 0, 0, image.Pixbuf.Width, image.Pixbuf.Height, 0, 0, 1, 1, Gdk.InterpType.Nearest, 255);
            }
        }

        public void SetImage(Image image)
        {
            Gdk.Pixbuf thisImage = image.ToPixbuf();

            if (thisImage != null)
            {
                this.image.Pixbuf = thisImage;
            }
        }

        public void ChangeTextSuffix(string text)
        {
            // An empty or null text restores the plain title. Otherwise a space separates the two,
            // so "Server" with "[REC]" becomes "Server [REC]".
            if (string.IsNullOrEmpty(text))
            {
                label.Text = originalTitle;
                return;
            }

            label.Text = originalTitle + " " + text;
        }

        private void OnClose_Clicked(object sender, System.EventArgs args)
        {
            OnClose?.Invoke();
        }

        private void SetupHeader(string title, Image image, bool canClose)
        {
            // Without an image no icon widget is packed, and the image field stays null.
            if (image != null)
            {
                Gtk.Image guiImage = new Gtk.Image(image.ToPixbuf());
                box.PackStart(guiImage, false, false, 0);
                this.image = guiImage;
                originalImage = image;
            }

            var label = new Gtk.Label(title)
            {
                Margin = 5
            };
            box.PackStart(label, true, true, 0);

            this.label = label;
            originalTitle = title;

            if (canClose)
            {
                var closeButton = new Gtk.Button()
                {
                    Relief = Gtk.ReliefStyle.None,
                    FocusOnClick = false,
                    MarginEnd = 4
                };
                var closeImage = new Gtk.Image(Gtk.Stock.Close, Gtk.IconSize.Menu);
                closeButton.Add(closeImage);
                closeButton.Clicked += OnClose_Clicked;
                box.PackStart(closeButton, false, false, 0);
            }

            Add(box);
            ShowAll();
        }
    }
}
