/*
 * Builder-loaded button that shows an image and a name, and re-raises the arguments of its click
 * handler as the Command event; Tag and IsSelected are plain stored values.
 */
using System;

using Daldevel.RemoteDesktopManager.Services;

using Gdk;

using Gtk;

namespace Client.Views.Controls
{
    public class QuickConnectMenuItem : Button
    {
        [Builder.Object]
        private readonly Image imgItemImage;

        [Builder.Object]
        private readonly Label lblItemName;

        public QuickConnectMenuItem() : this(Helpers.BuilderHelper.CreateBuilder())
        {
        }

        private QuickConnectMenuItem(Builder builder) : base(builder.GetRawOwnedObject(nameof(QuickConnectMenuItem)))
        {
            builder.Autoconnect(this);
        }

        public event EventHandler Command;

        public bool IsSelected { get; set; }

        public Daldevel.Drawing.Image Image
        {
            get => this.imgItemImage.Pixbuf;
            // Setting converts the Daldevel image to a Gdk pixbuf with ToPixbuf; reading returns
            // the image widget's current pixbuf.
            set => this.imgItemImage.Pixbuf = value.ToPixbuf();
        }

        public string Tag { get; set; }

        public string Text
        {
            get => this.lblItemName.Text;
            set => this.lblItemName.Text = value;
        }

        private void OnClick(object sender, EventArgs args)
        {
            // Command receives this item as sender, so a handler can read its Tag or Text.
            this.Command?.Invoke(this, args);
        }
    }
}
