namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Names of the nib files the login and credential prompt views load from.
    /// </summary>
    internal static class RDMFreeLocalization
    {
        public const string _Mac_RemoteDesktopManager_Free_RDMSLogin_RDMSLoginView_nib = "RDMSLoginView";
        public const string _Mac_RemoteDesktopManager_Free_SQLServerLogin_SQLServerLoginView_nib = "SQLServerLoginView";
        public const string _Resources_RDPCredentialPromptViewController_nib = "RDPCredentialPromptView";
    }
}
