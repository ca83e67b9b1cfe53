using System.Reflection;
using System.Xml;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace RemoteDesktopManager.Tests;

/// <summary>
/// The entry XML loader's per-kind readers (private parts of ConnectionLoaderManager that nothing outside it calls
/// yet: they are reached by name).
/// </summary>
public class ConnectionLoaderTests
{
    private static void Load(string reader, XmlReader xml, object connection) =>
        typeof(ConnectionLoaderManager).GetMethod(reader, BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new[] { xml, connection, Type.Missing });

    [Fact]
    public void AnEntryFileOfHpRgsAndHyperVSettingsReadsBackIntoTheirKinds()
    {
        using var xml = XmlReader.Create(new StringReader("""
            <Entries>
              <HpRGSConnection>
                <Server>rgs.lab.test</Server>
                <Port>42966</Port>
                <EnableUSB>true</EnableUSB>
                <AudioQuality>High</AudioQuality>
              </HpRGSConnection>
              <HyperVConnection>
                <Host>hv.lab.test</Host>
                <InstanceCount>3</InstanceCount>
                <MonitorVMCPUResource>True</MonitorVMCPUResource>
              </HyperVConnection>
            </Entries>
            """));
        var rgs = new HpRGSConnection();
        var hyperV = new HyperVConnection();

        xml.ReadToFollowing("HpRGSConnection");
        Load("HpRGSConnectionLoader", xml, rgs);
        xml.ReadToFollowing("HyperVConnection");
        Load("HyperVConnectionLoader", xml, hyperV);

        Assert.Equal(("rgs.lab.test", 42966, true, HpRGSAudio.High), (rgs.Server, rgs.Port, rgs.EnableUSB, rgs.AudioQuality));
        Assert.Equal(("hv.lab.test", 3, true), (hyperV.Host, hyperV.InstanceCount, hyperV.MonitorVMCPUResource));
    }
}
