namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What a site gives to show its passkey to the user.
    /// </summary>
    public class PasskeyOtherUI
    {
        public string DisplayName { get; set; }
    }
}
