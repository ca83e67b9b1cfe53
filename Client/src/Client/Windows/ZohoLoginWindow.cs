/*
 * Modal dialog built from a builder definition that asks for a password and exposes the typed text
 * for the caller to read afterwards.
 */
using Client.Helpers;
using Gtk;

namespace Client.Windows
{
	public class ZohoLoginWindow : BaseModalDialog
	{
        [Builder.Object] private readonly Entry txtPassword = null;

        public ZohoLoginWindow() : this(BuilderHelper.CreateBuilder()) { }

        private ZohoLoginWindow(Builder builder) : base(builder.GetRawOwnedObject("ZohoLoginWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

        }

        public string Password => txtPassword.Text;
	}
}
