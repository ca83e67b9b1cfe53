/*
 * Edits X11 forwarding for an SSH shell connection: a tri-state enable combo, the authentication
 * protocol, the display location and an authority file path. Both combos keep their enum value in
 * model column 1. The Current properties cast that value back and fall back to Default and
 * MITMagicCookie1 when nothing is selected. LoadSettings maps the UseX11Forwarding flag onto the
 * tri-state value, and SaveInConnection clears that flag, so after a save only EnableX11Forwarding
 * carries the setting.
 */
using System;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings
{
    public class SshShellConnectionSettingsX11ForwardingView : BaseSshShellConnectionSettingsView
    {
        [UI] private readonly Grid grid = null;
        [UI] private readonly Entry txtXDisplayLocation = null;
        [UI] private readonly ComboBox cbProtocol = null;
        [UI] private readonly ComboBox cbEnableX11Forwarding = null;
        [UI] private readonly ListStore protocolStore = null;
        [UI] private readonly Entry txtXAuthorityFile = null;
        
        /// <summary>
        /// Model column that holds the enum value behind each combo row; both combos use it.
        /// </summary>
        private const int COMBOBOX_INDEX_VALUE = 1;
        
        public SshShellConnectionSettingsX11ForwardingView(Connection connection, ConnectionEngine engine)
            : base(connection, engine, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/SshShellConnectionSettings/SshShellConnectionSettingsX11ForwardingView.cs")
        {
            LoadSettings(connection);
        }

        private DefaultBoolean CurrentEnableX11Forwarding
        {
            get
            {
                if (cbEnableX11Forwarding.GetActiveIter(out var iter))
                    return (DefaultBoolean)cbEnableX11Forwarding.Model.GetValue(iter, COMBOBOX_INDEX_VALUE);
                 
                return DefaultBoolean.Default;
            
            }
        }

        private X11AuthenticationProtocol CurrentProtocol
        {
            get
            {
                if (cbProtocol.GetActiveIter(out var iter))
                    return (X11AuthenticationProtocol)(cbProtocol.Model.GetValue(iter, COMBOBOX_INDEX_VALUE));
                 
                return X11AuthenticationProtocol.MITMagicCookie1;
            
            }
        }

        public override bool SaveInConnection(Connection connection)
        {
            // With no protocol selected the page does not save, which makes the parent editor's
            // save return false.
            if (!cbProtocol.GetActiveIter(out _))
                return false;

            // Cleared because LoadSettings has already folded this flag into the tri-state value
            // saved below.
            connection.Terminal.UseX11Forwarding = false;
            connection.Terminal.X11Protocol = CurrentProtocol;
            var enableX11 = CurrentEnableX11Forwarding;
            connection.Terminal.EnableX11Forwarding = enableX11;
            connection.Terminal.X11DisplayLocation = txtXDisplayLocation.Text;
            connection.Terminal.X11AuthorityFilePath = txtXAuthorityFile.Text;
            return true;
        }

        private void LoadSettings(Connection connection)
        {
            var state = connection.Terminal.EnableX11Forwarding;
            // When UseX11Forwarding is set, it overrides the stored tri-state value, which is then
            // shown as True.
            if (connection.Terminal.UseX11Forwarding)
                state = DefaultBoolean.True;
            
            cbProtocol.PopulateLocalized<X11AuthenticationProtocol>(value => value == connection.Terminal.X11Protocol, new[] { default(X11AuthenticationProtocol) });
            cbEnableX11Forwarding.PopulateLocalized<DefaultBoolean>(value => value == state);

            txtXDisplayLocation.Text = connection.Terminal.X11DisplayLocation;
            txtXAuthorityFile.Text = connection.Terminal.X11AuthorityFilePath;
            
        }

        private void OnEnableForwarding(object sender, EventArgs args)
        {
            // Only True makes the grid sensitive; both Default and False disable it.
            grid.Sensitive = CurrentEnableX11Forwarding is DefaultBoolean.True;
        }

        private void OnBrowseAuthorityFile(object sender, EventArgs args)
        {
            UIManager.ShowOpenPanel(null, false, filenames =>
            {
                // If no file is chosen the current path stays; otherwise the first filename is
                // used.
                if (ArrayUtils.IsNullOrEmpty(filenames))
                    return;
                  
                txtXAuthorityFile.Text = filenames[0];
                
            });
        }
    }
}
