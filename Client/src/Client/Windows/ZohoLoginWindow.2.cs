/*
 * Modal dialog that asks for a password; the caller reads the typed text from Password once the
 * dialog has run.
 */
using Client.Helpers;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Windows
{
    public class ZohoLoginWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Builder.ObjectAttribute] private readonly Gtk.Entry txtPassword;

#pragma warning restore CS0169
        public ZohoLoginWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private ZohoLoginWindow(Builder builder) :
            base(builder.GetRawOwnedObject(nameof(ZohoLoginWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        /// <summary>
        /// Read live from the entry, so it returns the text present at the moment it is read.
        /// </summary>
        public string Password => txtPassword.Text;
    }
}
