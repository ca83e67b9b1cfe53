using Daldevel.Rdp.Native;
using Foundation;
using RemoteConnections;

namespace Daldevel.RemoteConnections.Tests;

/// <summary>
/// The connection options as the session reads them from the shared dictionary.
/// </summary>
public class RDPSettingsTests
{
    [Fact]
    public void UnsetOptionsReadTheirDefaults()
    {
        var settings = new RDPSettings();

        Assert.True(settings.AutoScaleWithScreen);
        Assert.True(settings.BitmapPersistence);
        Assert.True(settings.CompressionEnabled);
        Assert.Equal(64, settings.CoalesceMaxIntervalMs);
        Assert.Equal(0, settings.ColorDepth);
        Assert.Equal(CoalesceRegionUpdatesMode.Off, settings.CoalesceRegionUpdates);
        Assert.Null(settings.AlternateShell);
        Assert.Empty(settings.RedirectedDrivesMac);
        Assert.Equal(0, settings.SSPIAuthPackage);
    }

    [Fact]
    public void OptionsAreStoredAsFoundationValuesUnderTheirNames()
    {
        var dictionary = new NSMutableDictionary();
        var settings = new RDPSettings(dictionary);

        settings.AlternateShell = "cmd.exe";
        settings.CoalesceRegionUpdates = CoalesceRegionUpdatesMode.On;
        settings.RedirectedDrivesMac = new[] { "/Users/me", "/Volumes/USB" };
        settings.CompressionEnabled = false;

        Assert.Equal("cmd.exe", (string)(NSString)dictionary[new NSString("AlternateShell")]);
        Assert.Equal(2, ((NSNumber)dictionary[new NSString("CoalesceRegionUpdates")]).Int32Value);
        Assert.Equal(new[] { "/Users/me", "/Volumes/USB" }, new RDPSettings(dictionary).RedirectedDrivesMac);
        Assert.False(new RDPSettings(dictionary).CompressionEnabled);

        // null is kept as NSNull and reads back as null; a value of the wrong kind reads as the default
        settings.AlternateShell = null;
        Assert.IsType<NSNull>(dictionary[new NSString("AlternateShell")]);
        Assert.Null(settings.AlternateShell);
        dictionary.Add(new NSString("CompressionEnabled"), new NSString("no"));
        Assert.True(settings.CompressionEnabled);
        dictionary.Add(new NSString("ColorDepth"), NSNull.Null);
        Assert.Equal(0, settings.ColorDepth);

        Assert.Same(dictionary, settings.ToDictionary());
    }

    [Fact]
    public void SmartcardUsernamesCarryTheCertificateThumbprint()
    {
        var thumbprint = Enumerable.Range(1, 20).Select(i => (byte)(i * 11)).ToArray();
        var username = SmartcardUsernameCodec.Encode(thumbprint);

        Assert.StartsWith("SC1:", username);
        Assert.True(SmartcardUsernameCodec.TryDecode(username, out var decoded));
        Assert.Equal(thumbprint, decoded);

        Assert.Equal(string.Empty, SmartcardUsernameCodec.Encode(new byte[19]));
        Assert.False(SmartcardUsernameCodec.TryDecode(@"CORP\alice", out _));
        Assert.False(SmartcardUsernameCodec.TryDecode("SC1:" + username.Substring(5), out _));
        Assert.False(SmartcardUsernameCodec.TryDecode("SC1:AgAAAAAAAAAAAAAAAAAAAAAAAAAA", out _));
    }
}
