using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.Tests;

public class EnumSpellingTests
{
    /// <summary>
    /// A name the core's enums spell two ways (FTP/Ftp, SSH/Ssh) is one value, so what one part sets under one spelling
    /// is found under the other; an entry is stored under the spelling the enum declares first (the first commit's)
    /// and read back under either. ImportProperty and LocalLogRecordType are left out; VNCAuthentificationType's
    /// VNC/Vnc waits for the macOS VNC engine's stand-in (see the README).
    /// </summary>
    [Fact]
    public void ANameSpelledTwoWaysIsOneValueStoredUnderTheFirstSpelling()
    {
        string[] elsewhere = ["ImportProperty", "LocalLogRecordType", "VNCAuthentificationType"];
        foreach (var type in typeof(Connection).Assembly.GetTypes().Where(t => t.IsEnum && !elsewhere.Contains(t.Name)))
        {
            foreach (var spellings in type.GetFields(BindingFlags.Public | BindingFlags.Static).GroupBy(f => f.Name, StringComparer.OrdinalIgnoreCase))
            {
                Assert.True(spellings.Select(f => f.GetRawConstantValue()).Distinct().Count() == 1, type.Name + "." + spellings.Key);
            }
        }

        var xml = SerializationManager.SaveObjectToString(new Connection { ConnectionType = ConnectionType.FTP });
        Assert.Contains("<ConnectionType>Ftp</ConnectionType>", xml);
        Assert.Equal(ConnectionType.Ftp, SerializationManager.LoadObjectFromString<Connection>(xml.Replace(">Ftp<", ">FTP<"), false).ConnectionType);
    }
}
