using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using VNCType = Daldevel.Hub.Interoperability.Common.VNCType;

namespace Client.Tests;

/// <summary>Entry editors as the settings-page factory hands them out for their kind; each reads back what it wrote.</summary>
public class VncAndVehicleEditorsTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void TheVncEditorSavesItsGeneralTabIntoTheEntry()
    {
        var editor = ViewControllerFactories.SettingsView.CreateController(new VNCConnectionTypeDescriptor());
        Assert.IsType<VNCConnectionSettingsViewController>(editor);
        var edited = new Connection { ConnectionType = ConnectionType.VNC };
        editor.ConnectionModel = new Client.Scaffolds.ConnectionModel(edited);
        editor.LoadConnectionInControls(edited);

        editor.ConnectionModel.VNC.Host = "vnchost";
        editor.ConnectionModel.VNC.Port = 5901;
        editor.ConnectionModel.VNC.VNCTypeValue = editor.ConnectionModel.VNC.AvailableVNCTypes.ToManagedArray<Client.Scaffolds.EnumValueModel>().Single(c => c.Value == (int)VNCType.UltraVNC);
        Assert.Equal((int)VNCType.UltraVNC, editor.ConnectionModel.VNC.VNCTypeValue.Value);
        var entry = new Connection { ConnectionType = ConnectionType.VNC };
        Assert.True(editor.SaveConnectionFromControls(entry, entry.ConnectionType, entry.ConnectionSubType));

        Assert.Equal(("vnchost", 5901, VNCType.UltraVNC), (entry.VNC.Host, entry.VNC.Port, entry.VNC.VNCType));
    }

    /// <summary>The vehicle data entry's page, as the settings-page factory hands it out for its kind: its fields write into the entry.</summary>
    [Fact]
    public void TheVehiclePageRaisesAnUnsetYearAndKeepsTheTypedOwner()
    {
        var editor = ViewControllerFactories.SettingsView.CreateController(new DataEntryVehicleConnectionTypeDescriptor());
        Assert.IsType<VehicleDataEntryViewController>(editor);
        var edited = new Connection { ConnectionType = ConnectionType.DataEntry };
        editor.ConnectionModel = new Client.Scaffolds.ConnectionModel(edited);
        editor.LoadConnectionInControls(edited);
        _ = editor.View;

        editor.ConnectionModel.DataEntry.VehicleOwnerCustom = "Fleet";

        Assert.Equal((1950, "Fleet"), (edited.DataEntry.VehicleYear, edited.DataEntry.VehicleOwnerCustom));
    }

    /// <summary>The vehicle page opened on an entry whose owner is linked to a contact: opening it leaves the link as stored.</summary>
    [Fact]
    public void TheVehiclePageKeepsTheStoredOwnerLinkWhenItOpens()
    {
        var editor = ViewControllerFactories.SettingsView.CreateController(new DataEntryVehicleConnectionTypeDescriptor());
        var edited = new Connection { ConnectionType = ConnectionType.DataEntry };
        edited.DataEntry.VehicleOwnerCustom = "Fleet";
        edited.DataEntry.VehicleOwnerLinkID = "contact-1";
        editor.ConnectionModel = new Client.Scaffolds.ConnectionModel(edited);
        editor.LoadConnectionInControls(edited);
        _ = editor.View;

        Assert.Equal(("Fleet", "contact-1"), (edited.DataEntry.VehicleOwnerCustom, edited.DataEntry.VehicleOwnerLinkID));
    }
}
