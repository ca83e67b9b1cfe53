/*
 * Edits a connection's Wake-on-LAN broadcast address and port. Both constructors call
 * LoadSettings, which copies the two values into the entry and the private port field. The two
 * button handlers change that field and the button label. SaveInConnection writes the entry text
 * and the port field back to the target connection, so the field, not the label, is what gets
 * saved.
 */
using System;
using System.Net;
using Client.Helpers;
using Client.Utils;
using Client.Views;
using Client.Windows.Select;
using Daldevel.IdentityModel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using IPAddress = System.Net.IPAddress;

namespace Client.Views.Connections;

using Builder = Gtk.Builder;
using UI = Gtk.Builder.ObjectAttribute;

public class ConnectionWakeOnLanSettingsView : BaseConnectionSettingsView
{
    /// <summary>
    /// Port value treated as the default. When the port equals it, the button shows default text
    /// instead of the number.
    /// </summary>
    const int DEFAULT_PORT = 7;

    [UI] private readonly Entry? txtLanBroadcastIp;

    [UI] private readonly Button? butPort;

    private int port;

    public ConnectionWakeOnLanSettingsView(Connection connection) : base(connection, ConnectionEditMode.Edition)
    {
        LoadSettings();
    }

    /// <summary>
    /// The page on the given engine, with the same setup as the connection form.
    /// </summary>
    public ConnectionWakeOnLanSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection, ConnectionEditMode.Edition)
    {
        LoadSettings();
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.WakeOnLANBroadcastIPAddress = txtLanBroadcastIp.Text;
        connectionToSave.WakeOnLANPort = port;
        return true;
    }

    private void LoadSettings()
    {
        txtLanBroadcastIp.Text = Connection.WakeOnLANBroadcastIPAddress;
        port = Connection.WakeOnLANPort;

        // At 7 the label built by the UI is left untouched, while a stored 9, for example, shows
        // "9".
        if (port != DEFAULT_PORT)
        {
            butPort.Label = port.ToString();
        }
    }

    private void OnPortGenerator(object sender, EventArgs args)
    {
        // The current port goes in as a one-element array. A result of -1 keeps the current port;
        // otherwise the generated value replaces it.
        int result = UIService.GeneratePort(new[] { port });
        port = result == -1 ? port : result;
        // The label shows the button's translated default text when the new port equals
        // DEFAULT_PORT, and the number otherwise.
        butPort.Label = port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(butPort.Name, LocalizationManager.UICulture) : port.ToString();
    }

    private void OnSelectPort(object sender, EventArgs args)
    {
        var window = new PortSelectionWindow(DEFAULT_PORT, port);

        // Apply takes the chosen port, and Accept resets to the window's default port. Any other
        // response leaves both the port and the label unchanged.
        switch (window.Run())
        {
            case (int)ResponseType.Apply:
                port = window.Port;
                butPort.Label = port == DEFAULT_PORT
                    ? UIResources.lblDefault
                    : window.Port.ToString();
                break;
            case (int)ResponseType.Accept:
                port = window.DefaultPort;
                butPort.Label = UIResources.lblDefault;
                break;
        }

        // Disposed after every response, including cancel.
        window.Dispose();
    }
}
