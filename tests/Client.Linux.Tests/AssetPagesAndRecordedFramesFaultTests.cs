using System.Runtime.InteropServices;
using Client.Views.Connections.AssetSettings;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Linux.Tests;

public partial class StartTests
{
    /// <summary>
    /// A recorded frame without alpha whose rows are padded (5 RGB pixels: 15 bytes in a 16-byte row) comes back, as
    /// the recorders read it, as packed RGBA (width × 4 a row) with red and blue swapped.
    /// </summary>
    [Fact]
    public void ARecordedFrameWithoutAlphaComesBackAsPackedRgbaWithRedAndBlueSwapped()
    {
        var (rowstride, pixels) = gtk.Run(() =>
        {
            var frame = new Gdk.Pixbuf(Gdk.Colorspace.Rgb, false, 8, 5, 2);
            frame.Fill(0x112233ff);
            Client.Utils.PixbufUtils.SwitchRedAndBlue(ref frame);
            var bytes = new byte[frame.ByteLength];
            Marshal.Copy(frame.Pixels, bytes, 0, bytes.Length);
            return (frame.Rowstride, bytes);
        });

        Assert.Equal(20, rowstride);
        Assert.Equal(Enumerable.Repeat(new byte[] { 0x33, 0x22, 0x11, 0xff }, 10).SelectMany(b => b), pixels);
    }

    /// <summary>
    /// An entry whose asset type is not the General one (a computer's) keeps it when its editor is saved without
    /// touching the asset page.
    /// </summary>
    [Fact]
    public void TheEntryEditorKeepsTheStoredAssetType()
    {
        var subType = AssetTypeManager.AssetEntities.First(e => e.AssetType == AssetType.Computer).AssetSubType;
        var entry = new Connection { ConnectionType = ConnectionType.SSHShell };
        entry.MetaInformation.AssetSubType = subType;
        var editor = OpenNewEntryEditor(entry);
        gtk.Run(() =>
        {
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.ConnectionGeneralSettingsView>().Single(), "bpd").Text = "Asset entry";
            Field<Gtk.Entry>(Descendants(editor).OfType<Client.Views.Connections.ConnectionSettings.SshShellConnectionSettings.SshShellConnectionSettingsGeneralView>().Single(), "txtHost").Text = "asset.example";
        });

        SaveAndFind(editor, entry, c => c.MetaInformation.AssetSubType == subType);
    }
}
