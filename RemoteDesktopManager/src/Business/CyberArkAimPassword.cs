namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The account CyberArk AIM returned.
    /// </summary>
    public class CyberArkAimPassword
    {
        public string Password { get; set; }

        public string Username { get; set; }
    }
}
