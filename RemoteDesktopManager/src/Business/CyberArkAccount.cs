/*
 * Plain data holder for an account's identifier, name, username, domain, safe, folder, policy and
 * device type, with no behavior beyond property access.
 */
namespace Daldevel.RemoteDesktopManager.Business
{
    public class CyberArkAccount
    {
        public string AccountID { get; set; }
        public string DeviceType { get; set; }
        public string Domain { get; set; }
        public string Folder { get; set; }
        public string Name { get; set; }
        public string PolicyID { get; set; }
        public string Safe { get; set; }
        public string Username { get; set; }
    }
}
