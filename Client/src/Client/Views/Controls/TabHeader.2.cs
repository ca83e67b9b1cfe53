/*
 * Builds a tab header from an optional icon, a title label and an optional close button, packed in
 * a horizontal box. The first image and title are kept so SetOverlay and ChangeTextSuffix can
 * always return to them, and the close button calls the OnClose action.
 */
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager.Services;
using Gdk;
using Gtk;
using System;
using Image = Daldevel.Drawing.Image;

namespace Client.Views.Controls
{
    public class TabHeader : EventBox
    {
        private Gtk.Image image;
        private Image originalImage;
        private Label label;
        private string originalTitle;

        private Box box;

        public TabHeader(string title, Image image, bool canClose = false)
        {
            box = new Box(Orientation.Horizontal, 0);
            SetupHeader(title, image, canClose);
        }

        /// <summary>
        /// Write-only from outside; the close button reads it and does nothing if it is unset.
        /// </summary>
        public Action OnClose { private get; set; }

        /// <summary>
        /// Expects the header to have been built with an image, because image is only assigned
        /// then. A null overlay restores the first image; otherwise the overlay is drawn at scale 1
        /// over a copy of the current picture, so repeated overlays pile up until null is passed.
        /// </summary>
        public void SetOverlay(Image overlay)
        {
            if (overlay is null)
            {
                image.Pixbuf = originalImage.ToPixbuf();
            }
            else
            {
                Pixbuf renderableOverlay = overlay.ToPixbuf();

                if (renderableOverlay is not null)
                {
                    image.Pixbuf = image.Pixbuf.Copy();
                    renderableOverlay.Composite(image.Pixbuf, 0, 0, image.Pixbuf.Width, image.Pixbuf.Height, 0, 0, 1, 1, InterpType.Nearest, 255);
                }
            }
        }

        public void ChangeTextSuffix(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                label.Text = originalTitle;
            }
            else
            {
                // With the title "Server" and the text "[1]", the label shows "Server [1]"; an
                // empty or null text shows "Server" alone.
                label.Text = originalTitle + " " + text;
            }
        }

        private void OnClose_Clicked(object sender, EventArgs args)
        {
            OnClose?.Invoke();
        }

        private void SetupHeader(string title, Image image, bool canClose)
        {
            if (image is not null)
            {
                Gtk.Image iconImage = new Gtk.Image(image.ToPixbuf());
                box.PackStart(iconImage, false, false, 0);
                this.image = iconImage;
                originalImage = image;
            }

            Label textLabel = new Label(title)
            {
                Margin = 5
            };

            box.PackStart(textLabel, true, true, 0);
            label = textLabel;
            originalTitle = title;

            if (canClose)
            {
                Button closeBtn = new Button()
                {
                    Relief = ReliefStyle.None,
                    FocusOnClick = false,
                    MarginEnd = 4
                };

                Gtk.Image closeIcon = new Gtk.Image(Stock.Close, IconSize.Menu);
                closeBtn.Add(closeIcon);
                closeBtn.Clicked += OnClose_Clicked;
                box.PackStart(closeBtn, false, false, 0);
            }

            Add(box);
            ShowAll();
        }
    }
}
