using Daldevel.RemoteDesktopManager.Business;

namespace Client.Scaffolds
{
    /// <summary>
    /// The names under which some pieces of this class reach the wrapped VPN entry and its hand-notified
    /// keys (the fields of VPNConnectionMacModel.cs).
    /// </summary>
    public partial class VPNConnectionMacModel
    {
        private VPNConnectionMac Connection { get => _vPNConnectionMac; set => _vPNConnectionMac = value; }
        private VPNConnectionMac c99c100e8a4fcd7ab1ac51bd97262fb0e { get => _vPNConnectionMac; set => _vPNConnectionMac = value; }
        private static string[] c1d497cd77c2d240a42dbb1cc2805da05 => FieldNameCollection;
    }
}
