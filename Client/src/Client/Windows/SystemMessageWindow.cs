/*
 * Modal dialog that shows a message text with a check box; callers read DontShowAgain after it
 * closes.
 */
using Builder = Gtk.Builder;
using Window = Gtk.Window;

using Client.Helpers;

using Gdk;
using Gtk;

using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using ExtensionUtils = Daldevel.Utils.ExtensionUtils;

namespace Client.Windows
{
    public class SystemMessageWindow : BaseModalDialog
    {
        [Builder.Object] private readonly Gtk.TextView txtMessage;
        [Builder.Object] private readonly CheckButton chkDontShowAgain;

        public SystemMessageWindow(string message) : this(message, BuilderHelper.CreateBuilder()) { }

        private SystemMessageWindow(string message, Builder builder) : base(builder.GetRawOwnedObject("SystemMessageWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            txtMessage.Buffer.Text = message;
        }

        /// <summary>
        /// Reads the check box directly, so it still holds the user's choice after OnOk hides the
        /// dialog.
        /// </summary>
        public bool DontShowAgain => chkDontShowAgain.Active;
        
        private void OnOk(object sender, System.EventArgs args)
        {
            // Only hides the dialog; no response is sent.
            this.Hide();
        }
    }
}
