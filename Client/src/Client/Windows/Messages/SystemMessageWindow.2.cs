/*
 * Shows a message in a text view with a check box. After the dialog closes, callers read the check
 * box state through DontShowAgain.
 */
using System;

using Gdk;
using Gtk;
using Client.Helpers;

using Menu = Gtk.Menu;
using Window = Gdk.Window;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows.Messages
{
	public class SystemMessageWindow : BaseModalDialog
	{
        [UI] readonly TextView txtMessage = null;
        [UI] readonly CheckButton chkDontShowAgain = null;

        public SystemMessageWindow(string message) : this(message, BuilderHelper.CreateBuilder())
		{
		}

        private SystemMessageWindow(string message, Builder builder) : base(builder.GetRawOwnedObject("SystemMessageWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            txtMessage.Buffer.Text = message;
        }

		/// <summary>
		/// Reads the check box live, so it reflects the last state the user left.
		/// </summary>
		public bool DontShowAgain => chkDontShowAgain.Active;

		/// <summary>
		/// OK only hides the window and sets no response id.
		/// </summary>
		void OnOk(object sender, EventArgs args)
		{
			Hide();
		}
	}
}
