/*
 * Wake-on-LAN page: the constructor loads the broadcast address and port from the connection, the
 * port then lives in a field while the user changes it through the generate and select handlers,
 * and SaveInConnection writes both values back. The port button shows the number, except for the
 * default port, which shows a label.
 */
using System;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using Help = Daldevel.RemoteDesktopManager.Help;
using UIResources = Daldevel.RemoteDesktopManager.Properties.UIResources;

namespace Client.Views.Connections;

public class ConnectionWakeOnLanSettingsView : BaseConnectionSettingsView
{
    /// <summary>
    /// When the port equals this, the button shows a label instead of the number.
    /// </summary>
    private const int DEFAULT_PORT = 7;

    [Builder.Object] private readonly Entry txtLanBroadcastIp;
    [Builder.Object] private readonly Button butPort;

    /// <summary>
    /// Working port value; only the two port handlers change it after loading.
    /// </summary>
    private int port;

    public ConnectionWakeOnLanSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection)
    {
        this.LoadSettings();
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        // No validation takes place, so the save always succeeds.
        connectionToSave.WakeOnLANBroadcastIPAddress = this.txtLanBroadcastIp.Text;
        connectionToSave.WakeOnLANPort = this.port;

        return true;
    }

    private void LoadSettings()
    {
        this.txtLanBroadcastIp.Text = Connection.WakeOnLANBroadcastIPAddress;
        this.port = Connection.WakeOnLANPort;

        // At the default port the button keeps the label it was built with.
        if (this.port != DEFAULT_PORT)
        {
            this.butPort.Label = this.port.ToString();
        }
    }

    private void OnPortGenerator(object sender, EventArgs args)
    {
        var port = UIService.GeneratePort(Engine, [this.port]);
        // -1 means no port was generated, so the old one stays. For example, port 9 with a result
        // of -1 remains 9 and the button shows "9".
        this.port = port == -1 ? this.port : port;
        
        // At the default port the label comes from a translation looked up by the button's name.
        this.butPort.Label = this.port == DEFAULT_PORT ? LocalizationManager.Source.GetTranslationWithNull(this.butPort.Name, LocalizationManager.UICulture) : this.port.ToString();
    }

    private void OnSelectPort(object sender, EventArgs args)
    {
        using var portSelectionWindow = new PortSelectionWindow(DEFAULT_PORT, this.port);
        var result = portSelectionWindow.Run();

        // Apply takes the chosen port and Accept resets to the default; any other response leaves
        // the port unchanged.
        if (result == (int)ResponseType.Apply)
        {
            this.port = portSelectionWindow.Port;
            this.butPort.Label = this.port == DEFAULT_PORT ? UIResources.lblDefault : portSelectionWindow.Port.ToString();
        }
        else if (result == (int)ResponseType.Accept)
        {
            this.port = portSelectionWindow.DefaultPort;
            this.butPort.Label = UIResources.lblDefault;
        }
    }
}
