/*
 * Asks for a new VPN group name in a modal dialog. The name is read and written through
 * VPNGroupName, and OK is enabled only while the text holds a non-space character.
 */
using System;
using Builder = Gtk.Builder;
using Client.Helpers;
using Gtk;

namespace Client.Windows.VPN
{
    public class NewVPNGroupNameWindow : BaseModalDialog
    {
#pragma warning disable CS0649
        [Builder.ObjectAttribute] private readonly Entry txtTextValue;
        [Builder.ObjectAttribute] private readonly Button butOk;
#pragma warning restore CS0169

        public NewVPNGroupNameWindow() : this(BuilderHelper.CreateBuilder())
        {
        }

        private NewVPNGroupNameWindow(Builder builder) :
            base(builder.GetRawOwnedObject("NewVPNGroupNameWindow"))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);
        }
        
        public string VPNGroupName
        {
            get => txtTextValue.Text;
            set => txtTextValue.Text = value;
        }
        
        private void OnChange(object sender, EventArgs args)
        {
            // Trim makes a name of only spaces count as empty; for example, "  " disables OK.
            butOk.Sensitive = !string.IsNullOrEmpty(txtTextValue.Text.Trim());
        }
    }
}
