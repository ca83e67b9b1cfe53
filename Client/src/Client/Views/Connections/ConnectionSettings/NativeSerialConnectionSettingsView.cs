using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Gtk;

namespace Client.Views.Connections.ConnectionSettings;

/// <summary>
/// Settings page for the serial entries. No part holds a GTK page for them, only the macOS controllers, so this is
/// their plainest page: the terminal's serial settings the built connector (EmbeddedNativeSerialConnector, through
/// DaldevelTerminalManager.SetupSerialTerminal) reads: the serial line and its speed.
/// </summary>
[EditorForTypeDescriptor(typeof(NativeSerialConnectionTypeDescriptor))]
public class NativeSerialConnectionSettingsView : BaseConnectionSettingsView
{
    [Builder.Object] private readonly SpinButton sbSerialSpeed;
    [Builder.Object] private readonly Entry txtSerialLine;

    public NativeSerialConnectionSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode)
    {
        this.txtSerialLine.Text = connection.Terminal.SerialLine ?? string.Empty;
        this.sbSerialSpeed.Value = connection.Terminal.SerialSpeed;
    }

    public override bool SaveInConnection(Connection connectionToSave)
    {
        connectionToSave.Terminal.SerialLine = this.txtSerialLine.Text;
        connectionToSave.Terminal.SerialSpeed = this.sbSerialSpeed.ValueAsInt;
        return true;
    }
}
