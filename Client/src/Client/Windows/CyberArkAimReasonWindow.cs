/*
 * Asks for a single line of reason text: the constructor loads and translates the layout, then
 * focuses the entry, and Reason returns the entry's text at the moment it is read.
 */
using Client.Helpers;
using Client.Utils;
using Gtk;

namespace Client.Windows
{
    public class CyberArkAimReasonWindow: BaseModalDialog
    {
        #pragma warning disable CS0649
        [Builder.Object] private readonly Gtk.Entry txtReason;
        #pragma warning restore CS0649
        
        public CyberArkAimReasonWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private CyberArkAimReasonWindow(Builder builder):
            base(builder.GetRawOwnedObject("CyberArkAimReasonWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            txtReason.GrabFocus();
        }
        
        public string Reason => txtReason.Text;
    }
}
