/*
 * Modal dialog that shows an image, a title and a message, putting the message in a text view
 * rather than a label so long text fits.
 */
using System;
using Gdk;
using Gtk;
using Client.Helpers;
using GTK = Gtk;

namespace Client.Windows.Messages
{
    public class LongMessageDialog : BaseModalDialog
    {
        [GTK.Builder.Object] private readonly Gtk.Image imgDialog;
        [GTK.Builder.Object] private readonly Label lblTitle;
        [GTK.Builder.Object] private readonly TextView txtMessage;

        public LongMessageDialog(Daldevel.Drawing.Image image, String title, String message) : this(image, title, message, Client.Helpers.BuilderHelper.CreateBuilder())
        {
        }

        private LongMessageDialog(Daldevel.Drawing.Image image, string title, string message, Gtk.Builder builder) : base(builder.GetRawOwnedObject("LongMessageDialog"))
        {
            // Binds the fields marked Builder.Object from the layout before they are set below.
            builder.Autoconnect(this);
            this.Translate();

            imgDialog.Pixbuf = (Pixbuf)image;
            lblTitle.Text = title;
            txtMessage.Buffer.Text = message;
        }
    }
}
