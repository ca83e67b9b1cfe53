/*
 * Shows a modal dialog with an image, a title and a message. The message is placed in a text view
 * buffer rather than a label. The public constructor creates the builder, and the private one
 * wires the widgets and fills them.
 */
using System;

using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Presenters.Widgets;

using Gdk;
using Gtk;
using Client.Helpers;

using Window = Gdk.Window;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Messages
{
	public class LongMessageDialog : BaseModalDialog
	{
		[UI] readonly Image imgDialog = null;
		[UI] readonly Label lblTitle = null;
        [UI] readonly TextView txtMessage = null;

        public LongMessageDialog(Daldevel.Drawing.Image image, string title, string message) : this(image, title, message, BuilderHelper.CreateBuilder())
		{
		}

        private LongMessageDialog(Daldevel.Drawing.Image image, string title, string message, Builder builder) : base(builder.GetRawOwnedObject("LongMessageDialog"))
		{
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            // Unlike ActionsMessageDialog, no default image is substituted when the image is null.
            imgDialog.Pixbuf = (Pixbuf)image;
            lblTitle.Text = title;
            txtMessage.Buffer.Text = message;
		}
	}
}
