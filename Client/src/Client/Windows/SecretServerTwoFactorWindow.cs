/*
 * Modal dialog that asks for a Secret Server two-factor code. After it closes, the caller reads
 * Code, which returns the entry's text as typed, with no trimming or validation.
 */
using Client.Helpers;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Windows
{
    public class SecretServerTwoFactorWindow : BaseModalDialog
    {
        public SecretServerTwoFactorWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private SecretServerTwoFactorWindow(Builder builder) : base(builder.GetRawOwnedObject("SecretServerTwoFactorWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }

        [UI]
        private readonly Entry txtCode = null;

        public string Code
        {
            get
            {
                return this.txtCode.Text;
            }
        }
    }
}
