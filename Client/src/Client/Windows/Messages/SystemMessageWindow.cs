/*
 * Modal window that shows a message in a text view with a don't-show-again check box and an OK
 * action that only hides it.
 */
using System;
using Client.Helpers;
using GLib;
using CheckButton = Gtk.CheckButton;
using TextView = Gtk.TextView;
using GTK = Gtk;

namespace Client.Windows.Messages
{
    public class SystemMessageWindow : BaseModalDialog
    {
        [GTK.Builder.Object] private readonly TextView txtMessage;
        [GTK.Builder.Object] private readonly CheckButton chkDontShowAgain;

        public SystemMessageWindow(String message) : this(message, Client.Helpers.BuilderHelper.CreateBuilder())
        {
        }

        private SystemMessageWindow(string message, Gtk.Builder builder) : base(builder.GetRawOwnedObject("SystemMessageWindow"))
        {
            builder.Autoconnect(this);
            this.Translate();

            this.txtMessage.Buffer.Text = message;
        }

        /// <summary>
        /// Read live from the check box, so query it after the window closes and before it is
        /// disposed.
        /// </summary>
        public bool DontShowAgain => chkDontShowAgain.Active;

        private void OnOk(object sender, System.EventArgs args)
        {
            // Hides without emitting a response.
            Hide();
        }
    }
}
